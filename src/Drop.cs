/*
 * A physics-driven game piece carrying a Character and a Doll that provides its visuals. Its
 * instance methods move it, push it, freeze it, and change the doll's material and chain state.
 * The factory section builds inactive template copies, which Create later turns into live
 * instances. Subclasses can change matching eligibility and reset their own state in WillRecycle.
 */
using UnityEngine;



[SelectionBase]
public class Drop : MonoBehaviour
{
    /// <summary>
    /// Hides Component.transform with a reference cached in Awake.
    /// </summary>
    private new Transform transform;
    private Rigidbody2D body;
    private CircleCollider2D[] circleColliders;

    [SerializeField]
    Character character;
    [SerializeField]
    float dollScaling;
    [SerializeField]
    Doll doll;
    [SerializeField]
    Material normalMaterial;
    [SerializeField]
    Material outlineMaterial;
    [SerializeField]
    Material glowMaterial;
    [SerializeField]
    float shakeForce;
    [SerializeField]
    float shakeAngleRange;
    [SerializeField]
    private int sourceIndex = -1;

    Doll.ChainStates chainState;

    public Transform Transform => transform;
    public Rigidbody2D Body => body;
    public CircleCollider2D[] CircleColliders => circleColliders;
    public int SourceIndex => sourceIndex;

    public enum OutlineModes { None, Outlined, Glow }



    public Character Character => character;
    public Doll Doll => doll;
    public Doll.ChainStates ChainState => chainState;

    /// <summary>
    /// A drop counts for matching only while it is active in the hierarchy and not part of a chain.
    /// </summary>
    public virtual bool IsEligibleForMatching => gameObject.activeInHierarchy && chainState == Doll.ChainStates.NoChain;



    protected void Awake()
    {
        transform = GetComponent<Transform>();
        body = GetComponent<Rigidbody2D>();
        circleColliders = GetComponents<CircleCollider2D>();
    }
    protected void Start()
    {
        doll.MakeDrop();

        // Material swaps happen only when an outline material is assigned; SetOutlineMode follows
        // the same rule.
        if (outlineMaterial != null)
        {
            doll.ChangeAllMaterials(normalMaterial);
        }
    }

    //------------------------------------------------------
    #region INTERFACE

    public void Launch(Vector2 position)
    {
        transform.position = position;
        // Launching resets the chain state so a reused drop becomes eligible for matching again.
        ChangeChainState(Doll.ChainStates.NoChain);
    }

    public void Shake()
    {
        // The angle is 90 degrees, straight up, plus up to half of shakeAngleRange to either side;
        // for example, a range of 40 gives 70 to 110 degrees.
        float angle = 90.0f + Random.Range(-0.5f, 0.5f) * shakeAngleRange;
        Vector2 force = new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad)) * shakeForce;

        body.AddForce(force, ForceMode2D.Impulse);
    }

    public void SetFrozen(bool frozen)
    {
        // A kinematic body is not moved by forces or gravity, which keeps frozen drops still.
        body.isKinematic = frozen;
    }

    public void SetOutlineMode(OutlineModes mode)
    {
        if (outlineMaterial != null)
        {
            switch (mode)
            {
                case OutlineModes.None: doll.ChangeAllMaterials(normalMaterial); break;
                case OutlineModes.Outlined: doll.ChangeAllMaterials(outlineMaterial); break;
                case OutlineModes.Glow: doll.ChangeAllMaterials(glowMaterial); break;
            }
        }
    }

    public void ChangeChainState(Doll.ChainStates chainState)
    {
        // The state is kept here for IsEligibleForMatching and mirrored to the doll for its
        // visuals.
        this.chainState = chainState;
        doll.ChangeChainState(chainState);
    }

    public Transform GetVisualsTransform()
    {
        if (doll == null)
        {
            return null;
        }

        return doll.transform;
    }

    #endregion
    //------------------------------------------------------
    #region FACTORYING

    public Drop CreatePrefab(int prefabIndex)
    {
        Drop result = Instantiate(this);
        result.gameObject.name = gameObject.name;
        // The copy is deactivated so it serves only as a template and never runs as a live drop.
        result.gameObject.SetActive(false);
        result.sourceIndex = prefabIndex;

        InitialisePrefab(result);

        return result;
    }

    public Drop CreatePrefab(Character character, int prefabIndex)
    {
        Drop result = Instantiate(this);
        result.gameObject.name = character.name + "DropPrefab";
        result.gameObject.SetActive(false);
        result.sourceIndex = prefabIndex;

        result.character = character;

        // The character's doll replaces the one the source had, and each of the character's
        // circles becomes an extra collider on the copy.
        result.doll = Instantiate(character.LoadDoll());
        Hierarchy.ChangeParent(result.doll, result, false);
        result.doll.MakeDrop();

        for (int index = 0; index < character.Colliders.Length; index++)
        {
            Character.Circle circle = character.Colliders[index];
            CircleCollider2D collider = result.gameObject.AddComponent<CircleCollider2D>();
            collider.offset = circle.Center;
            collider.radius = circle.Radius;
        }

        InitialisePrefab(result);

        return result;
    }

    void InitialisePrefab(Drop resultPrefab)
    {
        Doll doll = resultPrefab.doll;
        // Sort order is source index plus one, so index 0 draws at order 1; drops from different
        // templates therefore stack in a fixed order on the Body layer.
        doll.ChangeAllSortOrders(resultPrefab.sourceIndex + 1);
        doll.ChangeAllSortLayers(SortingLayer.NameToID("Body"));
    }

    public Drop Create()
    {
        // Clones a template, names it after its character when it has one, and activates it.
        Drop result = Instantiate(this);
        result.name = (character != null) ? character.name : gameObject.name;
        result.gameObject.SetActive(true);

        return result;
    }

    #endregion

    /// <summary>
    /// Called before a drop is reused; overrides reset per-use state.
    /// </summary>
    public virtual void WillRecycle()
    {
    }
}
