/*
 * Keeps a Cinemachine target group framing a list of objects. On Start it adds the serialized
 * extra object and every game player listed by the network manager, each with weight and radius 1.
 */
using Cinemachine;
using System.Collections.Generic;
using UnityEngine;

public class CameraFocus : MonoBehaviour
{
    public List<GameObject> focusGroup;
    [SerializeField] private GameObject extraFocus;
    private CustomNetworkManager netManager;
    private CinemachineTargetGroup targetGroup;
    // Start is called before the first frame update
    void Start()
    {
        netManager = GameObject.FindGameObjectWithTag("NetworkManager").GetComponent<CustomNetworkManager>();

        targetGroup = this.GetComponent<CinemachineTargetGroup>();
        AddToFocus(extraFocus);
        foreach(NetworkGamePlayer player in netManager.GamePlayers)
        {
            AddToFocus(player.gameObject);
        }
    }

    public void AddToFocus(GameObject obj)
    {
        // focusGroup mirrors the target group's members, so adding and removing always update both
        // together.
        focusGroup.Add(obj);
        targetGroup.AddMember(obj.transform, 1f, 1f);
    }

    public void RemoveFromFocus(GameObject obj)
    {
        focusGroup.Remove(obj);
        targetGroup.RemoveMember(obj.transform);
    }
}
