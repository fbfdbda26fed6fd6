/*
 * Moves a side-scrolling player on the owning client. Input sets a horizontal direction,
 * FixedUpdate moves the rigidbody along x while movement is allowed, and a downward raycast
 * decides whether the player is grounded. OnStartAuthority enables the component, makes the
 * rigidbody dynamic and binds the input callbacks. CanMove handles movement locks by priority, so
 * the dash (2) and status effects (1) don't release each other's locks. Facing is a Y rotation of
 * 0 or -180, mirrored to others through SyncTransform. One extra jump is allowed in the air,
 * refilled whenever the ground check hits.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using Mirror;

public class PlayerMovement : NetworkBehaviour
{
    [SerializeField] float speed = 5f;
    [SerializeField] float jumpForce = 5f; //5

    [SerializeField] float groundedDistance = 1f;

    bool isGrounded;

    int doubleJumps = 1;
    public bool canMove = true;

    public Rigidbody rb;
    PlayerAnimationHandler animHandler;
    SyncTransform syncTransform;

    private Controls controls;
    private Controls Controls //private getter for controls
    {
        get
        {
            if (controls != null) { return controls; }
            return controls = new Controls();
        }
    }

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
        animHandler = GetComponent<PlayerAnimationHandler>();
        syncTransform = GetComponent<SyncTransform>();

        if (!isLocalPlayer) {return;}

        if (enabled == false)
        { Debug.LogError("PlayerMovement script needs to be disabled by default"); }
    }

    //Script enabling for owned client
    public override void OnStartAuthority()
    {
        enabled = true;
        rb.useGravity = true;
        rb.isKinematic = false;

        //CONTROLS
        Controls.Player.Move.performed += ctx => SetMovement(ctx.ReadValue<float>());
        // Releasing the Move input sets the direction to zero, so Move stops shifting x.
        Controls.Player.Move.canceled += ctx => ResetMovement();
        Controls.Player.Jump.performed += ctx => Jump();
    }

    float inputOnce;
    int canMovePrio;
    [Client]
    public void CanMove(bool value, int prio, bool overrive)
    {
        // Without override, a change applies only when the current priority is at or below prio.
        // For example, a dash sets priority 2; a stun at 1 is then ignored, and so is its release.
        // The dash's release at 2 sets canMove true and priority 0.
        if (!overrive)
        {
            if (canMovePrio <= prio)
            {
                canMove = value;
                canMovePrio = value ? 0 : prio; // giving movement back frees it for any lock
            }
        }
        else
        {
            // Override sets both the state and the priority regardless of the current lock.
            canMove = value;
            canMovePrio = prio;
        }
    }

    //--MOVEMENT--

    [Client]
    private void SetMovement(float movement)
    {
        inputOnce = movement;

        // Any value other than exactly -1 faces right.
        if (movement == -1)
        {
            this.transform.localEulerAngles = new Vector3(0, -180, 0);
        }
        else
        {
            this.transform.localEulerAngles = new Vector3(0, 0, 0);
        }
        // Sends the direction to the server so other clients can flip this player too.
        syncTransform.CmdSyncFlip(movement);

        animHandler.Run(true);
    }

    [Client]
    private void ResetMovement()
    {
        inputOnce = 0;

        animHandler.Run(false);
    }

    [ClientCallback]
    private void OnEnable()
    {
        // Input turns on together with the component, which OnStartAuthority enables for the
        // owner.
        if (!NetworkClient.active) { return; }

        Controls.Enable();
    }

    [ClientCallback]
    private void OnDisable()
    {
        if (!NetworkClient.active) { return; }

        Controls.Disable();
    }

    [ClientCallback]
    private void FixedUpdate()
    {
        // Grounding is checked even while movement is locked, so the animator and the air-jump
        // refill stay current.
        if (!NetworkClient.active) { return; }

        if (canMove)
        { Move(); }

        isGrounded = GroundCheck();
        animHandler.IsGrounded(isGrounded);
    }

    private void Move()
    {
        // With input 1, speed 5 and a 0.02 second physics step, the player moves 0.1 units per
        // step.
        rb.MovePosition(new Vector3(transform.position.x + inputOnce * speed * Time.deltaTime, transform.position.y, transform.position.z));
    }

    private void Jump()
    {
        if (canMove == false) { return; }

        if (isGrounded)
        {
            // A ground jump doesn't use up doubleJumps.
            rb.AddForce(new Vector3(0, jumpForce, 0), ForceMode.Impulse);
            animHandler.Jump(1);

        }
        else
        {
            if (doubleJumps >= 1)
            {
                // Zeroing the velocity first gives the air jump the same lift however fast the
                // player is falling.
                rb.velocity = Vector3.zero;
                rb.AddForce(new Vector3(0, jumpForce, 0), ForceMode.Impulse);
                doubleJumps--;

                animHandler.Jump(doubleJumps);
            }
        }
    }
    private bool GroundCheck()
    {
        Vector3 direction = transform.TransformDirection(Vector3.down);

        // Any collider within groundedDistance below the object's origin counts as ground and
        // restores the air jump.
        if (Physics.Raycast(transform.position, direction, groundedDistance))
        {
            doubleJumps = 1;
            return true;
        }
        return false;
    }
}
