using UnityEngine;

public class ArrowProjectile : MonoBehaviour
{
    public float speed = 25f;
    public float lifeTime = 5f;

    [Tooltip("Damage applied when the arrow hits a DamageableSimple")]
    public float damage = 20f;

    // Rotation offset to correct arrow prefabs that point up or along a different axis
    [Tooltip("Local rotation offset (degrees) applied after aligning to velocity. Use this to correct models that were authored pointing up or on a different axis.")]
    public Vector3 rotationOffset = Vector3.zero;

    public TrailRenderer trail; // volitelný trail efekt
    private Rigidbody rb;
    // Shared by every arrow built without a trail, so destroyed arrows leave no material behind.
    private static Material trailMaterial;

    public void Launch(Vector3 direction)
    {
        // Adds a Rigidbody if the prefab has none, so any prefab can be launched.
        rb = GetComponent<Rigidbody>();
        if (rb == null)
            rb = gameObject.AddComponent<Rigidbody>();

        rb.isKinematic = false;
        rb.useGravity = true;
        // Continuous detection keeps fast arrows from passing through thin colliders. At 25
        // units/s with the default 0.02 s step, an arrow moves 0.5 units per step.
        rb.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
        rb.interpolation = RigidbodyInterpolation.Interpolate;

        // Nastav rotaci podle směru (aplikuj volitelný offset)
        transform.rotation = Quaternion.LookRotation(direction, Vector3.up) * Quaternion.Euler(rotationOffset);

        // Střela letí rovně (unity Physics může nastavit jinak, proto FixedUpdate korekce)
        rb.linearVelocity = direction * speed;
        
        // Zničí střelu po určitém čase, pokud nic nezasáhne
        Destroy(gameObject, lifeTime);
    }

    // Nová přetížená verze - přijme hráčovský GameObject, aby se šípy ignorovaly s hráčem
    public void Launch(Vector3 direction, GameObject owner)
    {
        Launch(direction);

        // A null owner still launches normally; only the collision ignoring is skipped.
        if (owner == null) return;

        Collider myCol = GetComponent<Collider>();
        if (myCol == null) return;

        // Ignoruj kolize s kolidery, které jsou na ownerovi (nebo v jeho potomcích)
        var ownerColliders = owner.GetComponentsInChildren<Collider>();
        foreach (var oc in ownerColliders)
        {
            if (oc == null) continue;
            try { Physics.IgnoreCollision(myCol, oc, true); } catch { }
        }
    }

    private void Awake()
    {
        // Získej nebo vytvoř TrailRenderer pokud není přiřazen
        trail = GetComponent<TrailRenderer>();
        if (trail == null)
        {
            trail = gameObject.AddComponent<TrailRenderer>();
            trail.time = 0.3f;
            trail.startWidth = 0.1f;
            trail.endWidth = 0.01f;
            if (trailMaterial == null) trailMaterial = new Material(Shader.Find("Sprites/Default"));
            trail.material = trailMaterial;
            trail.startColor = Color.white;
            trail.endColor = Color.clear;
        }
    }

    /// <summary>
    /// Re-aims every physics step so the arrow follows its falling arc.
    /// </summary>
    private void FixedUpdate()
    {
        // Udržuj šipku natočenou podle aktuální rychlosti
        if (rb == null)
            rb = GetComponent<Rigidbody>();

        if (rb != null)
        {
            // Skips speeds below about 0.03 (square root of 0.001), where the direction is
            // unstable.
            if (rb.linearVelocity.sqrMagnitude > 0.001f)
            {
                Vector3 forward = rb.linearVelocity.normalized;
                Vector3 up = Vector3.up;
                // Rebuilds up at right angles to forward; for straight vertical flight this cross
                // product is zero.
                Vector3 side = Vector3.Cross(forward, up);
                up = Vector3.Cross(side.normalized, forward).normalized;
                transform.rotation = Quaternion.LookRotation(forward, up) * Quaternion.Euler(rotationOffset);
            }
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Pokud prefab nemá z jakéhokoli důvodu collider (threshold), zničíme šíp bez efektu
        if (collision.collider != null)
        {
            // Checks the hit collider first, then its parents, so damage reaches a
            // DamageableSimple on the root of a compound object.
            var damageable = collision.collider.GetComponent<EasyPeasyFirstPersonController.DamageableSimple>();
            if (damageable == null && collision.collider.transform.parent != null)
            {
                damageable = collision.collider.GetComponentInParent<EasyPeasyFirstPersonController.DamageableSimple>();
            }

            if (damageable != null)
            {
                try { damageable.ApplyDamage(damage); } catch { }
            }
        }

        // Zničí střelu při jakémkoli receiving collision (nebo destroy parent pokud je to child)
        Destroy(gameObject);
    }
}
