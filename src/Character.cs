/*
 * A ScriptableObject asset, creatable from the editor's Create menu, that holds a character's
 * display name, the prefab shown in character select and the prefab spawned in gameplay.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "New Character", menuName = "Character Selection/Character")]
public class Character : ScriptableObject
{
    [SerializeField] string characterName;
    [SerializeField] GameObject characterPreviewPrefab;
    [SerializeField] GameObject gameplayCharacterPrefab;

    public string CharacterName { get { return characterName;} }
    public GameObject CharacterPreviewPrefab { get { return characterPreviewPrefab;} }
    public GameObject GameplayCharacterPrefab { get {  return gameplayCharacterPrefab; } }
}
