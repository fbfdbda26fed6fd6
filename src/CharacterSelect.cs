/*
 * Empty networked behaviour with no fields or methods of its own.
 */
using Mirror;
using UnityEngine;

public class CharacterSelect : NetworkBehaviour
{
}
