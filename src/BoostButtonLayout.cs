/*
 * On tall screens, moves the icon up to its grandparent as the first child and caps the
 * description font size at 28.
 */
using UnityEngine;
using TMPro;

public class BoostButtonLayout : MonoBehaviour {
    [SerializeField]
    private Transform icon;
    [SerializeField]
    private TextMeshProUGUI description;

    void Awake() {
        if(ScreenUtils.IsTall) {
            icon.parent = icon.parent.parent;
            icon.SetAsFirstSibling();
            description.fontSizeMax = 28.0f;
        }
    }
}
