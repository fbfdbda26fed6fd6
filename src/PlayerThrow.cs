/*
 * Empty networked behaviour with no fields or methods of its own.
 */
using UnityEngine;
using Mirror;   

public class PlayerThrow : NetworkBehaviour
{
}
