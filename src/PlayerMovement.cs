/*
 * Drives a player body: each frame it counts down three ability cooldowns, turns the body with
 * mouse X and moves the Rigidbody along facing-relative input. Input callbacks wired in Awake run
 * jumping, shooting, the Sin area blast, the Virtue dash and pausing. Each Sin use multiplies the
 * difficulty value that sets Time.timeScale and drops the shot tier. Health reaching zero, or the
 * Win action, sends GameOver to the GameController object and swaps input to the UI map.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;

public class PlayerMovement : MonoBehaviour {
    public float health = 100;

    /// <summary>
    /// The Inspector value is the full cooldown in seconds. Awake moves it into virtueCDMax, and
    /// from then on this field holds the seconds remaining.
    /// </summary>
    public float VirtueCooldown = 2;
    private Rigidbody rb;
    private PlayerInput playerInput;
    private PlayerInputActions playerInputActions;
    private GameObject GameController;
    [SerializeField]
    private Animator animator;
    private ParticleSystem particle;
    [SerializeField]
    public float score;
    public float moveSpeed = 5f;
    public float jumpHeight = 5f;
    public float GroundDistance = 0.2f;
    public float DashDistance = 5f;
    public float SinRadius = 20f;
    /// <summary>
    /// Works the same way: the full length moves to sinCDMax and this field holds the time left.
    /// </summary>
    public float SinCooldown = 10f;
    public float ShotCooldown = 0.5f;
    public float shotVelocity = 20f;
    public int VirtueAmmo = 3;
    private float mouseSensitivity;
    private Vector3 movements = Vector3.zero;
    private bool immune = false;
    /// <summary>
    /// Starts at the scene's Time.timeScale and is reapplied whenever play resumes, so Sin's
    /// speed-up survives pausing.
    /// </summary>
    private float difficulty;
    private float immuneTimer;
    private float sinCDMax;
    private float virtueCDMax;
    private float ShotMax;
    /// <summary>
    /// Shot tier from 3 down to 0, which picks the fire prefab in Fire. Only Sin lowers it.
    /// </summary>
    private float holy = 3;
    [SerializeField]
    private GameObject holyFire;
    [SerializeField]
    private GameObject taintedFire;
    [SerializeField]
    private GameObject cursedFire;
    [SerializeField]
    private GameObject unholyFire;
    public GameObject cam;
    [SerializeField]
    private Transform groundCheck;
    [SerializeField]
    private LayerMask ground;
    [SerializeField]
    public GameObject DashRadius;
    private void Awake() {
        particle = GetComponentInChildren<ParticleSystem>();
        animator = GetComponentInChildren<Animator>();
        // Setting each remaining cooldown to 1 makes every ability usable one second after start,
        // whatever its full length.
        virtueCDMax = VirtueCooldown;
        VirtueCooldown = 1;
        sinCDMax = SinCooldown;
        SinCooldown = 1;
        ShotMax = ShotCooldown;
        ShotCooldown = 1;
        difficulty = Time.timeScale;

        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
        rb = GetComponent<Rigidbody>();
        playerInput = GetComponent<PlayerInput>();
        // The sensitivity is copied once here, so later changes on the camera component are not
        // seen.
        mouseSensitivity = cam.GetComponent<CameraFollow>().mouseSensitivity;
        GameController = GameObject.Find("GameController");

        playerInputActions = new PlayerInputActions();
        playerInputActions.Player.Enable();

        // Menu is bound on both maps, so the same key pauses from Player and resumes from UI.
        playerInputActions.Player.Jump.performed += Jump;
        playerInputActions.Player.Fire.performed += Fire;
        playerInputActions.Player.Sin.performed += Sin;
        playerInputActions.Player.Virtue.performed += Virtue;
        playerInputActions.Player.Menu.performed += Menu;
        playerInputActions.UI.Menu.performed += Menu;
        playerInputActions.Player.Win.performed += Win;
    }

    private void Update() {
        // Each countdown stops once it reaches or passes zero, so it can end slightly negative.
        if (VirtueCooldown > 0) {
            VirtueCooldown -= Time.deltaTime;
        }
        if (SinCooldown > 0) {
            SinCooldown -= Time.deltaTime;
        }
        if (ShotCooldown > 0) {
            ShotCooldown -= Time.deltaTime;
        }

        Vector2 inputVector = playerInputActions.Player.Move.ReadValue<Vector2>();
        if (inputVector.sqrMagnitude > 0) {
            animator.SetFloat("Walk", 1);
        } else {
            animator.SetFloat("Walk", 0);
        }

        movements = Vector3.zero;
        movements.x = inputVector.x;
        movements.z = inputVector.y;

        Vector2 mouseDelta = playerInputActions.Player.Look.ReadValue<Vector2>();

        Vector3 localEulerAngles = transform.localEulerAngles;
        localEulerAngles.y += mouseDelta.x * mouseSensitivity;
        // Only yaw is kept, because rebuilding the rotation about world up drops any pitch or
        // roll. This also keeps transform.forward level for the Virtue dash.
        transform.localRotation = Quaternion.AngleAxis(localEulerAngles.y, Vector3.up);

        // Input x/y becomes world x/z by the current facing, so forward input follows where the
        // body looks.
        movements = transform.TransformDirection(movements);
        rb.MovePosition(rb.position + moveSpeed * Time.deltaTime * movements);
    }

    public void Jump(InputAction.CallbackContext context) {
        if (IsGrounded()) {
            // The launch speed is sqrt(-2·g·h). With g -9.81 and jumpHeight 5 it is sqrt(98.1),
            // about 9.9, which a mass-1 body gets as its upward speed change.
            rb.AddForce(Vector3.up * Mathf.Sqrt(jumpHeight * -2f * Physics.gravity.y), ForceMode.Impulse);
        }
    }

    public void Win(InputAction.CallbackContext ctx) {
        Winner();
    }

    public void Menu(InputAction.CallbackContext context) {
        // The Player map's enabled state serves as the pause state: enabled means pause now,
        // disabled means resume.
        if (playerController()) {
            Time.timeScale = 0;

            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;

            playerInput.SwitchCurrentActionMap("UI");
            playerInputActions.Player.Disable();
            playerInputActions.UI.Enable();

            cam.SendMessage("lossControl", true);
            GameController.SendMessage("Pause", true);
        } else {
            // Resumes at difficulty rather than 1, so the Sin speed-up is kept.
            Time.timeScale = difficulty;
            playerInput.SwitchCurrentActionMap("Player");
            playerInputActions.UI.Disable();
            playerInputActions.Player.Enable();

            cam.SendMessage("lossControl", false);
            GameController.SendMessage("Pause", false);

            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
    }

    public bool playerController() {
        return playerInputActions.Player.enabled;
    }

    public void Fire(InputAction.CallbackContext context) {
        // The branches differ only in prefab. Each spawns at the body's pose, pushes it with
        // shotVelocity on all three local axes, destroys it after 8 s and restarts the cooldown.
        if (ShotCooldown <= 0 && holy == 3) {
            animator.SetTrigger("Fire");
            GameObject firee = Instantiate(holyFire, transform.position, transform.rotation);
            firee.GetComponent<Rigidbody>().AddRelativeForce(new Vector3(shotVelocity, shotVelocity, shotVelocity));
            Destroy(firee, 8);
            ShotCooldown = ShotMax;
        } else if (ShotCooldown <= 0 && holy == 2) {
            animator.SetTrigger("Fire");
            GameObject firee = Instantiate(taintedFire, transform.position, transform.rotation);
            firee.GetComponent<Rigidbody>().AddRelativeForce(new Vector3(shotVelocity, shotVelocity, shotVelocity));
            Destroy(firee, 8);
            ShotCooldown = ShotMax;
        } else if (ShotCooldown <= 0 && holy == 1) {
            animator.SetTrigger("Fire");
            GameObject firee = Instantiate(cursedFire, transform.position, transform.rotation);
            firee.GetComponent<Rigidbody>().AddRelativeForce(new Vector3(shotVelocity, shotVelocity, shotVelocity));
            Destroy(firee, 8);
            ShotCooldown = ShotMax;
        } else if (ShotCooldown <= 0 && holy == 0) {
            animator.SetTrigger("Fire");
            GameObject firee = Instantiate(unholyFire, transform.position, transform.rotation);
            firee.GetComponent<Rigidbody>().AddRelativeForce(new Vector3(shotVelocity, shotVelocity, shotVelocity));
            Destroy(firee, 8);
            ShotCooldown = ShotMax;
        }
    }

    public void Sin(InputAction.CallbackContext context) {
        if (SinCooldown <= 0) {
            particle.Play();

            // Every collider tagged Enemy within SinRadius gets 500 damage.
            Collider[] hitColliders = Physics.OverlapSphere(transform.position, SinRadius);
            foreach (var hitCollider in hitColliders) {
                if (hitCollider.gameObject.CompareTag("Enemy")) {
                    hitCollider.SendMessage("Damage", 500f);
                }
            }

            // Starting from a timeScale of 1, five uses give 1.276 (holy 2), nine give 1.551 (holy
            // 1) and twelve give 1.796 (holy 0).
            difficulty *= 1.05f;
            Time.timeScale = difficulty;

            SinCooldown = sinCDMax;
            // The thresholds are checked in rising order, so the last one passed wins. holy never
            // goes back up.
            if (difficulty > 1.25) {
                holy = 2;
            }
            if (difficulty > 1.5) {
                holy = 1;
            }
            if (difficulty > 1.75) {
                holy = 0;
            }
        }
    }

    public void Virtue(InputAction.CallbackContext context) {
        if (VirtueCooldown <= 0 && VirtueAmmo > 0) {

            // ln(1/(dt·drag+1))/-dt equals ln(1+dt·drag)/dt, close to drag for short frames. For
            // example, drag 5 and dt 0.02 give about 4.77, so DashDistance 5 sets about 23.8
            // units/s along forward. With zero drag the dash sets no horizontal speed. The y term
            // is multiplied by forward.y, which is 0 while Update keeps the body level.
            Vector3 newVelocity = Vector3.Scale(transform.forward,
                                    DashDistance * new Vector3((Mathf.Log(1 / (Time.deltaTime * rb.drag + 1)) / -Time.deltaTime),
                                                        shotVelocity,
                                                        (Mathf.Log(1 / (Time.deltaTime * rb.drag + 1)) / -Time.deltaTime)));
            rb.velocity = newVelocity;
            // SpawnFire also makes the player immune for as long as the trail lasts.
            StartCoroutine(SpawnFire());
            VirtueCooldown = virtueCDMax;
            VirtueAmmo--;
        }
    }

    public void Damage(float damage) {
        // A hit during immunity is ignored, but the health check below still runs.
        if (!immune) {
            animator.SetTrigger("Hit");
            StartCoroutine(Immune());
            health = health - damage;
        }
        if (health <= 0) {
            Lose();
        }
    }

    public void Submit(InputAction.CallbackContext context) {
        Debug.Log("Submit");
    }

    private bool IsGrounded() {
        return Physics.CheckSphere(groundCheck.position, GroundDistance, ground);
    }

    public void IncScore(float Score) {
        score = score + Score;
    }

    public void IncVirtueAmmo(int Ammo) {
        // Ammo is capped by refusing pickups at 3 or more, which then give 100 score instead. From
        // 2, a pickup of 1 reaches 3.
        if (VirtueAmmo > 2) {
            score += 100;
        } else {
            VirtueAmmo += Ammo;
        }
    }

    public void IncKilledEnemies() {
        GameController.SendMessage("DecrementEnemyCount");
    }

    public float getDifficulty() {
        return difficulty;
    }

    public void CamDisable(bool Loss) {
        cam.SendMessage("lossControl", Loss);
    }

    /// <summary>
    /// Unlike Menu, this leaves the PlayerInput component's map, the camera and GameController
    /// alone.
    /// </summary>
    public void UISwap(bool toUI) {
        if (toUI) {
            Time.timeScale = 0;

            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;

            playerInputActions.Player.Disable();
            playerInputActions.UI.Enable();

        } else {
            Time.timeScale = difficulty;
            playerInputActions.UI.Disable();
            playerInputActions.Player.Enable();

            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
    }

    private void Lose() {
        GameController.SendMessage("GameOver", false);
        UISwap(true);
        CamDisable(true);
    }

    private void Winner() {
        GameController.SendMessage("GameOver", true);
        UISwap(true);
        CamDisable(true);
    }

    IEnumerator SpawnFire() {
        // This shares the immune flag with Immune(), so whichever coroutine ends first clears it.
        immune = true;
        // The steps 0, 0.1 … below 2 run about 20 times with 0.05 s waits, so the trail and
        // immunity last about one second. Each marker is destroyed two seconds after its wait.
        for (float i = 0; i < 2; i += 0.1f) {
            GameObject firee = Instantiate(DashRadius, groundCheck.position, Quaternion.identity);
            yield return new WaitForSeconds(0.05f);
            Destroy(firee, 2);
        }
        immune = false;
    }

    IEnumerator Immune() {
        immune = true;
        yield return new WaitForSeconds(1);
        immune = false;
    }

    /// <summary>
    /// A particle collision from an object tagged Enemy costs 10 health, subject to immunity.
    /// </summary>
    void OnParticleCollision(GameObject other) {
        if (other.CompareTag("Enemy")) {
            Damage(10);
        }
    }

    public float getSin() {
        // Gives the percent of the cooldown elapsed. With sinCDMax 10 and 4 s left,
        // (10-4)·(100/10) = 60. It starts at 90, because Awake leaves 1 s, and can pass 100
        // slightly when the countdown overshoots zero.
        return (sinCDMax - SinCooldown) * (100 / sinCDMax);
    }

    public float getVirtue() {
        return (virtueCDMax - VirtueCooldown) * (100 / virtueCDMax);
    }
}
