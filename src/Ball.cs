using Mirror;
using UnityEngine;

///<summary> Classe gérant l'état de la balle.
/// 
/// Cette classe est instanciée sur les entités de type ball, sur lesquels il y a un Network Rigidbody et un Network Transform.
/// </summary>
public class Ball : NetworkBehaviour
{
    #region "Variables"
    [SyncVar]
    public float currentForce = 10;
    [SyncVar]
    public float damage = 10;
    [SerializeField] private float startSpeed = 8;
    [SerializeField] private float maxHeight = 45;
    [SerializeField] private float settingA;
    [SerializeField] private float settingB;
    [SerializeField] private float settingC;
    [SerializeField] private float settingD;

    private NetworkTransform netTransform;
    private Rigidbody rb;

    public Vector3 screenPos;
    #endregion

    #region "Methodes Unity"
    private void Start()
    {
        netTransform = GetComponent<NetworkTransform>();
        rb = GetComponent<Rigidbody>();
    }

    ///<summary>
    ///
    ///---Server-only---
    /// 
    /// FixedUpdate().
    /// </summary>
    public void FixedUpdate()
    {
        if (!isServer) return;

        OutOffScreen();
    }

    /// <summary>
    /// ---Server-only---
    /// 
    /// Peromet de tp la balle au bord de l'écran si elle dépasse la hauteur maximal
    /// </summary>
    [Server]
    void OutOffScreen()
    {
        if (transform.position.y > maxHeight)
        {
            Vector3 newPos = new Vector3(transform.position.x, maxHeight - 5, transform.position.z);
            rb.velocity = new Vector3(rb.velocity.x, -rb.velocity.y, rb.velocity.z);
            RpcTeleport(newPos);
        }
    }
    #endregion

    #region "Methodes Perso"

    /// <summary>
    /// ---Server-only---
    /// <para> Fonction Server modifiant la vélocité de la balle appelée par les scripts qui lance ou smash la balle. </para>
    /// </summary>
    /// <param name="direction"> Vector3, c'est la direction ou va la balle. </param>
    /// <param name="strenght"> float, c'est la force que l'on va donner a la balle, par défaut vélocité actuelle + la force en argument </param>
    [Server]
    public void BallVelocity(Vector3 direction, float strenght)
    {
        currentForce = rb.velocity.magnitude; 
        currentForce += strenght;

        if (currentForce < startSpeed) currentForce = startSpeed;

        RpcBallSmashed(direction, currentForce, transform.position);
    }


    #endregion

    #region "RPC"

    ///<summary>
    ///---Server---
    ///
    ///La fonction cliente qui permet a un joueur de smash la balle.
    /// </summary>
    /// <param name="direction">Direction dans laquelle va la balle.</param>
    /// <param name="strenght">Vitesse de la balle</param>
    [ClientRpc]
    public void RpcBallSmashed(Vector3 direction, float strenght, Vector3 ballPosition)
    {
        if (!gameObject.activeInHierarchy) gameObject.SetActive(true);
        transform.position = ballPosition;
        rb.velocity = -direction * strenght;
    }

    [ClientRpc]
    void RpcTeleport(Vector3 Destination)
    {
        transform.position = new Vector3(Destination.x, Destination.y, 0);
    }

    #endregion
}
