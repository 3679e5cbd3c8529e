/*
 * Shows a character's doll as a UI copy under dollPivot. It can also shift the pivot from its
 * original position, captured in Awake, by the doll's portrait offset scaled by the pivot's scale;
 * Standing also lifts it by half the sprite height. Because each shift starts from the stored
 * position, repeated changes do not accumulate. With a null character or the None mode, the pivot
 * keeps its last position.
 */
using UnityEngine;


public class TeamMemberView : MonoBehaviour
{
    public enum Offsets
    {
        None,
        Standing,
        Centered,
    }

    [SerializeField] private Transform dollPivot;
    [SerializeField] private Offsets offset;

    private Doll doll;
    public Transform DollPivot { get { return this.dollPivot; } }
    public Doll Doll { get { return this.doll; } }

    private Vector3 dollPivotPosition;

    protected void Awake()
    {
        this.dollPivotPosition = this.dollPivot.localPosition;
    }

    public void ChangeCharacter(Character character)
    {
        if (this.doll)
        {
            Destroy(this.doll.gameObject);
            this.doll = null;
        }
        if (character)
        {
            this.doll = Instantiate(character.LoadDoll());
            Hierarchy.ChangeParent(this.doll, this.dollPivot);
            this.doll.MakeUI();

            if (this.offset != Offsets.None)
            {
                if (this.offset == Offsets.Centered)
                {
                    // For example, an offset of (10, -20) with a pivot scale of (2, 2) becomes
                    // (20, -40).
                    Vector2 offset = this.doll.PortraitOffset;
                    offset.x *= this.dollPivot.localScale.x;
                    offset.y *= this.dollPivot.localScale.y;

                    this.dollPivot.localPosition =
                        this.dollPivotPosition + (Vector3)offset;
                }
                else if (this.offset == Offsets.Standing)
                {
                    Vector2 offset = this.doll.PortraitOffset;
                    // Half the height is added before scaling: an offset y of -20 with a height of
                    // 100 gives 30, which becomes 60 at a scale of 2.
                    offset.y += this.doll.SpriteBounds.height * 0.5f;
                    offset.x *= this.dollPivot.localScale.x;
                    offset.y *= this.dollPivot.localScale.y;

                    this.dollPivot.localPosition =
                        this.dollPivotPosition + (Vector3)offset;
                }
            }
        }
    }

    public void ChangeMaterial(Material material)
    {
        // Needs a current doll; with no character shown, this dereferences a null field.
        this.doll.ChangeAllMaterials(material);
    }
}
