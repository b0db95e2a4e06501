/*
 * Drives an enemy that snaps to the ground each frame, then chases a target, attacks it on a
 * cooldown once in range, or backs off when too close. Update takes one branch by distance: under
 * stopDistance it pushes away, within attackDistance it calls Attack, otherwise it calls Move and
 * then HandleStuck. Move turns randomly around obstacles and spreads out from nearby colliders
 * tagged Enemy. HandleStuck jumps the enemy sideways when it barely moves for too long.
 */
using UnityEngine;

public class EnemyAI : MonoBehaviour
{
    [Header("Movement")]
    public float speed = 3f;
    public float rotationSpeed = 10f;

    [Header("Attack")]
    public float attackDistance = 1.8f;
    public float attackCooldown = 1.2f;
    public int damage = 3;

    [Header("Target")]
    public Transform target;

    [Header("Obstacle")]
    public float obstacleDistance = 1.5f;
    public LayerMask obstacleMask;

    [Header("Anti-Stuck")]
    public float stuckCheckTime = 1.5f;
    public float teleportDistance = 2f;

 
    public float separationRadius = 1.2f;
    public float separationForce = 2f;

    public float stopDistance = 1.5f;
    public float pushBackForce = 2f;  


    private Animator anim;
    private Vector3 lastPosition;
    private float stuckTimer;
    private float attackTimer;
    private bool isAttacking;

    void Awake()
    {
        anim = GetComponent<Animator>();
    }

    void Start()
    {
        lastPosition = transform.position;
    }

    void Update()
    {
        StickToGround();

        if (target == null)
            return;

        // This is a full 3D distance, so a height difference counts toward the stop and attack
        // ranges, unlike the flattened directions in Move and Attack.
        float distance = Vector3.Distance(transform.position, target.position);

        // This check runs before attackTimer advances, so time spent inside stopDistance does not
        // count toward the next attack.
        if (distance < stopDistance)
        {
    
            Vector3 pushDir = (transform.position - target.position).normalized;
            transform.position += pushDir * pushBackForce * Time.deltaTime;

            SetWalking(false);
            return;
        }
        // The timer also grows during the chase, so the first swing on arrival fires at once if
        // attackCooldown has already passed.
        attackTimer += Time.deltaTime;

        if (distance <= attackDistance)
        {
            Attack();
        }
        else
        {
            Move();
            HandleStuck();
        }
    }

    // ================= MOVEMENT =================
    void Move()
    {
        isAttacking = false;

        Vector3 direction = target.position - transform.position;
        direction.y = 0;

        if (direction.magnitude < 0.1f)
        {
            SetWalking(false);
            return;
        }

        direction.Normalize();

        // Obstacle avoidance
        if (Physics.Raycast(transform.position + Vector3.up * 0.5f,
                            direction,
                            obstacleDistance,
                            obstacleMask))
        {
            // A new angle is rolled on every frame the ray hits, so the heading can swing anywhere
            // between -90 and 90 degrees from frame to frame.
            float randomAngle = Random.Range(-90f, 90f);
            direction = Quaternion.Euler(0, randomAngle, 0) * direction;
        }

        transform.position += direction * speed * Time.deltaTime;

    
        Quaternion lookRot = Quaternion.LookRotation(direction);
        // The Lerp factor is a share of the remaining turn per frame, for example 10 * 0.016 =
        // 0.16 at 60 fps.
        transform.rotation =
            Quaternion.Lerp(transform.rotation,
                            lookRot,
                            rotationSpeed * Time.deltaTime);

        SetWalking(true);

      
        Vector3 separation = Vector3.zero;

        Collider[] others = Physics.OverlapSphere(transform.position, separationRadius);

        foreach (Collider col in others)
        {
            if (col.gameObject == gameObject) continue;
            if (!col.CompareTag("Enemy")) continue;

            Vector3 away = transform.position - col.transform.position;
            if (away.sqrMagnitude < 0.0001f) continue;
            // Each neighbour adds a vector of length 1/distance, so one 0.5 units away pushes with
            // weight 2 and one 1 unit away with weight 1; neighbours closer than 0.01 units are
            // skipped so the division stays bounded.
            separation += away.normalized / away.magnitude;
        }

        transform.position += separation * separationForce * Time.deltaTime;
    }

    // ================= ATTACK =================
    void Attack()
    {
        SetWalking(false);

        // Her zaman oyuncuya dön
        Vector3 direction = target.position - transform.position;
        direction.y = 0;

        if (direction != Vector3.zero)
        {
            Quaternion lookRot = Quaternion.LookRotation(direction);
            transform.rotation =
                Quaternion.Lerp(transform.rotation,
                                lookRot,
                                rotationSpeed * Time.deltaTime);
        }

        if (attackTimer >= attackCooldown)
        {
            attackTimer = 0f;
            isAttacking = true;
            anim.SetTrigger("Attack");

            // Damage lands in the same frame as the Attack trigger, not at a point in the
            // animation.
            TryDealDamage();
        }
    }

    void TryDealDamage()
    {
        if (target == null) return;

        float distance = Vector3.Distance(transform.position, target.position);

        // Hits still land up to 0.5 units beyond attackDistance.
        if (distance <= attackDistance + 0.5f)
        {
            PlayerHealth player = target.GetComponent<PlayerHealth>();
            if (player != null)
            {
                player.TakeDamage(damage);
            }
        }
    }

    // ================= ANTI STUCK =================
    void HandleStuck()
    {
        // Under 1.9 units a second (0.03 a frame at 60 fps) counts as stuck at any frame rate.
        if ((transform.position - lastPosition).magnitude < 1.9f * Time.deltaTime)
            stuckTimer += Time.deltaTime;
        else
            stuckTimer = 0f;

        // Refreshed on every call, so the stuck test compares only consecutive chasing frames.
        lastPosition = transform.position;

        if (stuckTimer > stuckCheckTime)
        {
            JumpEscape();
            stuckTimer = 0f;
        }
    }

    void JumpEscape()
    {
        anim.SetTrigger("Jump");

        // The offset is flattened after sampling, so the sideways hop can be anywhere from zero up
        // to teleportDistance long.
        Vector3 randomDir = Random.insideUnitSphere * teleportDistance;
        randomDir.y = 0;

        transform.position += randomDir;
    }

    // ================= HELPERS =================
    void SetWalking(bool value)
    {
        anim.SetBool("isWalking", value);
    }

    void StickToGround()
    {
        // The ray starts one unit above the pivot and is 5 units long, so ground from 1 unit above
        // to 4 units below is found; with no hit the height is left unchanged.
        if (Physics.Raycast(transform.position + Vector3.up,
                            Vector3.down,
                            out RaycastHit hit,
                            5f))
        {
            Vector3 pos = transform.position;
            pos.y = hit.point.y;
            transform.position = pos;
        }
    }
}
