/*
 * Drives the runner's 2D physics body. Update reads input, probes the ground, pins the body at x 0
 * and kills it when it is pushed behind x -0.1; FixedUpdate scrolls the world and earns views from
 * collected cameras. Jumps and slides start only from the ground, and input that arrives in the
 * air is queued for 0.15 s, then replayed by CheckQueues on landing or on a collision. Every hook,
 * such as jump time, views, cameras lost, enemies beaten and pickups, is passed through
 * game.ActivePowerUps. Coroutine handles are stored so that each timer is restarted rather than
 * stacked.
 */
using System;
using UnityEngine;
using Assets.Scripts.Client;
using System.Linq;
using Assets.Scripts.Client.Powerups;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Bezeichnet einen Charakter, welchen benutzt werden kann
/// -> Schaltet Level Section weiter
/// -> Played mit der Bewegung des Charakters
/// </summary>
public class Character : MonoBehaviour {
    //Variablen
    Game game;
    Rigidbody2D rigid;
    /// <summary>
    /// Applies the upward force while a jump is held; its enabled flag also marks a jump as in
    /// progress.
    /// </summary>
    ConstantForce2D jumpForce;
    Animator animator;
    /// <summary>
    /// Stays null when no user is present, which is why every use checks for null.
    /// </summary>
    YuuCharacter character;

    //States
    public bool IsDead;
    /// <summary>
    /// Set for 1 s by MakeInvincible; it blocks camera loss and the pushed-back death in Update.
    /// </summary>
    private bool IsInvincible;
    private bool IsGrouded;
    private bool IsSliding;

    private float Speed;
    /// <summary>
    /// Queue flags are cleared 0.15 s later by their Co_FadeWanna coroutine, or when the action
    /// actually starts.
    /// </summary>
    private bool JumpQueued;
    private bool SlideQueued;
    private bool HasViewbot;

    public GameObject MiniCam;

    /// <summary>
    /// Cycles through 16 values to blink the sprite while invincible.
    /// </summary>
    int invincibleFlicker;

    Coroutine jumpRoutine;
    Coroutine wannaJump;
    Coroutine slideRoutine;
    Coroutine wannaSlide;
    Coroutine invincibleFade;
    Coroutine viewbotFade;

    private void Start() {
        game = Game.Instance;
        rigid = GetComponent<Rigidbody2D>();
        jumpForce = GetComponent<ConstantForce2D>();
        animator = GetComponent<Animator>();

        IsDead = false;
        Speed = 0.14f;

        if (game != null && game.User != null)
            character = game.Characters.Find(c => c.Id == game.User.SelectedCharacterId);

        // Plays the prefix plus Run, for example GirlRun for Id 2, and falls back to Boy.
        var anim = character == null ? "Boy" : character.Animation;
        animator.Play(anim + "Run");
    }

    private void Update() {
        if (Input.GetKeyDown(KeyCode.LeftControl))
            StartSlide();

        // A press starts a jump and a release stops it, unless the tap landed on a UI button.
        if (Input.GetMouseButtonDown(0) || Input.touches.Length > 0 && Input.GetTouch(0).phase == TouchPhase.Began) {
            if (!WasJustADamnedButton())
                StartJump();
        }
        if (Input.GetMouseButtonUp(0) || Input.touches.Length > 0 && Input.GetTouch(0).phase == TouchPhase.Ended) {
            if (!WasJustADamnedButton())
                StopJump();
        }

        var oldGrounded = IsGrouded;
        // Casts a short line from 0.10 to 0.11 below the pivot against the Ground and Obstacles
        // layers.
        RaycastHit2D groundHit = Physics2D.Linecast(transform.position + new Vector3(0, -0.1f, 0), transform.position + new Vector3(0, -0.11f, 0), 1 << LayerMask.NameToLayer("Ground") | 1 << LayerMask.NameToLayer("Obstacles"));
        IsGrouded = groundHit.collider != null;

        // Landing replays any jump or slide that was queued while airborne.
        if (!oldGrounded && IsGrouded)
            CheckQueues();

        Vector3 position = transform.position;
        if (position.x < -0.1f && !IsDead && !IsInvincible)
            Kill();
        // A living body is held at x 0, with z also reset, because the world scrolls instead of
        // the character moving.
        if (!IsDead)
            transform.position = new Vector3(0, position.y, 0);

        animator.SetBool("IsJumping", !IsGrouded);
        animator.SetBool("IsSliding", IsSliding);
        animator.SetBool("IsDead", IsDead);

        if (IsInvincible) {
            // Runs 1 to 15 and then 0; the sprite hides at 11 and returns at 0, so it is hidden 5
            // frames out of every 16.
            if (++invincibleFlicker > 15)
                invincibleFlicker = 0;
            if (invincibleFlicker == 11)
                GetComponent<SpriteRenderer>().enabled = false;
            if (invincibleFlicker == 0)
                GetComponent<SpriteRenderer>().enabled = true;
        }

        if (!IsDead) {
            if (!IsGrouded)
                game.LogGameEvent(GameEvent.AirTime, Time.deltaTime);
            else if (IsSliding)
                game.LogGameEvent(GameEvent.SlideTime, Time.deltaTime);
        }
    }

    /// <summary>
    /// Returns true only when the pointer or touch 0 is over UI and the selected object has a
    /// Button.
    /// </summary>
    private bool WasJustADamnedButton() {
        var es = EventSystem.current;

        if (!es.IsPointerOverGameObject() && !es.IsPointerOverGameObject(0))
            return false;

        if (!es.currentSelectedGameObject)
            return false;

        if (es.currentSelectedGameObject.GetComponent<Button>() == null)
            return false;

        return true;
    }

    private void FixedUpdate() {

        if (!IsDead) {
            // Grows by 0.00001 per physics step from 0.14 to the 0.22 cap, which takes 8000 steps
            // (160 s at a 0.02 s step); sliding scrolls 1.4 times faster.
            Speed = Mathf.Min(0.22f, Speed + 0.00001f);
            game.ScrollWorld(Speed * (IsSliding ? 1.4f : 1));

            // A cubic in collected cameras gives a per-second rate that is scaled by the step: 0
            // cameras give 0, 1 about 10 and 2 about 30.
            var views = (14.312865497255519 * Math.Pow(game.CollectedCameras, 3) + -37.938596495165655 * Math.Pow(game.CollectedCameras, 2) + 33.625731001156396 * game.CollectedCameras) * Time.fixedDeltaTime;

            // Power-ups see the base views before the viewbot bonus is added.
            foreach (var powerup in game.ActivePowerUps)
                powerup.ManipulateAnyViews(ref views);

            if (HasViewbot) {
                double bonus = (Time.fixedDeltaTime + views) * 10;

                foreach (var powerup in game.ActivePowerUps)
                    powerup.ManipulateBotViews(ref bonus);

                views += bonus;
            }
            game.GatheredViews += views;

            game.LogGameEvent(GameEvent.RunTime, Time.fixedDeltaTime);
            game.LogGameEvent(GameEvent.GetViews, views);
        }
    }

    private void CheckQueues() {
        if (JumpQueued)
            StartJump();
        if (SlideQueued)
            StartSlide();
    }

    private void OnCollisionEnter2D(Collision2D collision) {
        //Kollision mit Enemies
        if (collision.collider.tag == "Enemy" && !IsDead && collision.collider.gameObject.GetComponent<Shrink>() == null) {
            // Counts as a stomp when the contact normal lies 60 to 120 degrees from right, or when
            // the character is already past the enemy's x.
            if ((Vector2.Angle(collision.contacts[0].normal, Vector2.right) > 60
                && Vector2.Angle(collision.contacts[0].normal, Vector2.right) < 120)
                || transform.position.x > collision.transform.position.x) {
                rigid.AddForce(new Vector2(0, 10), ForceMode2D.Impulse);
                // Shrink marks the enemy as beaten, and the guard above skips enemies that already
                // have it.
                collision.collider.gameObject.AddComponent<Shrink>();
                game.AudioHit[UnityEngine.Random.Range(0, game.AudioHit.Length)].Play();

                foreach (var powerup in game.ActivePowerUps)
                    powerup.EnemyBeaten(collision.collider.gameObject.name);

                // Logs the first word of the name, so Drone (Clone) is logged as Drone.
                game.LogGameEvent(GameEvent.KillEnemy, collision.gameObject.name.Split(' ')[0]);
            }
            else if (!IsInvincible && game.CollectedCameras > 0) {
                if (collision.collider.gameObject.GetComponent<PolygonCollider2D>() != null)
                    collision.collider.gameObject.GetComponent<PolygonCollider2D>().enabled = false;
                if (collision.collider.gameObject.GetComponent<BoxCollider2D>() != null)
                    collision.collider.gameObject.GetComponent<BoxCollider2D>().enabled = false;

                LooseCameras();
                MakeInvincible();
                if (character != null)
                    character.DeathSound.Play();
            }
        }

        // Runs after every collision, so a queued action fires when the body touches down on
        // anything.
        CheckQueues();
    }

    public void MakeInvincible() {
        IsInvincible = true;

        if (invincibleFade != null)
            StopCoroutine(invincibleFade);

        invincibleFade = StartCoroutine(Co_FadeInvincible());
    }

    IEnumerator Co_FadeInvincible() {
        yield return new WaitForSeconds(1.0f);
        IsInvincible = false;
        // Shows the sprite again in case the flicker left it hidden.
        GetComponent<SpriteRenderer>().enabled = true;
    }

    public void CollectCamera() {
        game.CollectedCameras++;
        game.LogGameEvent(GameEvent.CollectCamera);

        foreach (var powerup in game.ActivePowerUps)
            powerup.CameraCollected();
    }

    public void CollectYuuro() {
        // Does nothing at all while offline.
        if (!game.User.IsConnected)
            return;

        game.User.Yuuros++;
        game.CollectedYuuros++;
        game.YuuroPool--;
        game.LogGameEvent(GameEvent.CollectYuuro);

        foreach (var powerup in game.ActivePowerUps)
            powerup.YuuroCollected();
    }

    public void CollectViewbot() {
        if (viewbotFade != null)
            StopCoroutine(viewbotFade);

        // Power-ups are told first; restarting the coroutine makes a new pickup extend the 1.5 s
        // window.
        foreach (var powerup in game.ActivePowerUps)
            powerup.ViewbotCollected();

        viewbotFade = StartCoroutine(Co_ViewbotFade());
        HasViewbot = true;
    }

    IEnumerator Co_ViewbotFade() {
        yield return new WaitForSeconds(1.5f);
        HasViewbot = false;
    }

    public void LooseCameras() {
        var camerasLost = game.CollectedCameras;

        // Power-ups may lower the count, for example halving 5 to 2, and the cameras not lost stay
        // collected.
        foreach (var powerup in game.ActivePowerUps)
            powerup.ManipulateCamerasLost(ref camerasLost);

        for (int i = 0; i < camerasLost; i++) {
            GameObject cam = Instantiate(MiniCam);
            // Parents each dropped camera to the leftmost section already behind x -3 so it moves
            // with that section; when there is none, the camera stays unparented.
            GameObject level = FindObjectsOfType<GameObject>().Where(g => g.tag == "LevelSection" && g.transform.position.x < -3.0f).OrderBy(g => g.transform.position.x).FirstOrDefault();

            if (level != null)
                cam.transform.parent = level.transform;

            cam.transform.position = this.transform.position;
            // Throws each camera with a random impulse of x -5 to 5 and y 12 to 16.
            cam.GetComponent<Rigidbody2D>().AddForce(new Vector2(UnityEngine.Random.Range(-5f, 5f), UnityEngine.Random.Range(12f, 16f)), ForceMode2D.Impulse);
        }

        game.CollectedCameras -= camerasLost;
    }

    public void Kill() {
        if (IsDead)
            return;

        LooseCameras();

        jumpForce.enabled = false;
        // Nudges the body back and launches it up and to the left; IsDead then stops Update from
        // pinning x again.
        transform.position = transform.position + new Vector3(-0.1f, 0, 0);
        rigid.AddForce(new Vector2(-2, 14), ForceMode2D.Impulse);
        IsDead = true;
        game.CharacterDeath();
        if (character != null)
            character.DeathSound.Play();
    }

    public void StartJump() {
        // Clears the queue first so that a successful start leaves nothing queued; a failed start
        // sets it again below.
        JumpQueued = false;

        if (IsDead)
            return;

        // Because jumpForce.enabled doubles as an in-jump flag, a second press during a jump is
        // queued instead.
        if (IsGrouded && !jumpForce.enabled) {
            IsGrouded = false;
            // Zeroing the velocity makes every jump impulse start from rest.
            rigid.velocity = new Vector2();
            rigid.AddForce(new Vector2(0, 10), ForceMode2D.Impulse);
            jumpForce.enabled = true;

            if (jumpRoutine != null)
                StopCoroutine(jumpRoutine);

            jumpRoutine = StartCoroutine(Co_IsJumping());
            game.LogGameEvent(GameEvent.Jump);
        }
        else {
            JumpQueued = true;

            if (wannaJump != null)
                StopCoroutine(wannaJump);

            wannaJump = StartCoroutine(Co_FadeWannaJump());
        }
    }

    IEnumerator Co_IsJumping() {
        // Caps how long the force can be held; releasing earlier calls StopJump sooner.
        float maxJumpTime = 0.27f;

        foreach (var powerup in game.ActivePowerUps)
            powerup.ManipulateJumpTime(ref maxJumpTime);

        yield return new WaitForSeconds(maxJumpTime);
        StopJump();
    }

    IEnumerator Co_FadeWannaJump() {
        yield return new WaitForSeconds(0.15f);
        JumpQueued = false;
    }

    public void StopJump() {
        jumpForce.enabled = false;
        if (wannaJump != null)
            StopCoroutine(wannaJump);
    }

    public void StartSlide() {
        SlideQueued = false;

        if (IsDead)
            return;

        // Allows only one slide at a time, and only from the ground.
        if (IsGrouded && !IsSliding) {
            IsSliding = true;

            if (slideRoutine != null)
                StopCoroutine(slideRoutine);

            slideRoutine = StartCoroutine(Co_IsSliding());
            game.LogGameEvent(GameEvent.Slide);
        }
        else {
            SlideQueued = true;

            if (wannaSlide != null)
                StopCoroutine(wannaSlide);

            wannaSlide = StartCoroutine(Co_FadeWannaSlide());
        }
    }

    IEnumerator Co_IsSliding() {
        // A slide lasts at least 0.45 s and then continues until the body is grounded, checked
        // every 0.1 s.
        yield return new WaitForSeconds(.45f);
        while (!IsGrouded)
            yield return new WaitForSeconds(0.1f);
        IsSliding = false;
    }

    IEnumerator Co_FadeWannaSlide() {
        yield return new WaitForSeconds(0.15f);
        SlideQueued = false;
    }
}
