/*
 * Copies the parent object's UILabel text into this label on enable and every frame; the parent
 * label is found once in Awake.
 */
using UnityEngine;

namespace ValroVio
{
// make this label match the parents text
[RequireComponent(typeof(UILabel))]
public class MatchParentLabel : MonoBehaviour
{
    private UILabel label;
    private UILabel parentLabel;
    
    void Awake()
    {
        label = GetComponent<UILabel>();
        if ( transform.parent != null )
        {
            parentLabel = transform.parent.GetComponent<UILabel>();
        }
    }
    
    void OnEnable()
    {
        MatchParent();
    }
    
    void Update()
    {
        MatchParent();
    }
    
    void MatchParent()
    {
        if ( label != null && parentLabel != null )
        {
            // Text is set only when it differs, so an unchanged label is not written every frame.
            if ( label.text.CompareTo( parentLabel.text ) != 0 )
            {
                label.text = parentLabel.text;
            }
        }
    }
}
} // namespace ValroVio
