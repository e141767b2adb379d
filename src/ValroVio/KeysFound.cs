/*
 * On Awake, sets this object's UILabel to one more than the collectables found, shown over a fixed
 * total of 7; it does nothing without a LevelManager or a label.
 */
using UnityEngine;

namespace ValroVio
{
public class KeysFound : MonoBehaviour
{
    void Awake()
    {
        if ( LevelManager.Singleton != null )
        {
            UILabel label = GetComponent<UILabel>();
            if ( label != null )
            {
                int INTERLUDE_KEY_COUNT = 7;
                int total = 1 + LevelManager.Singleton.GetTotalCollectablesFound();
                label.text = total + "/" + INTERLUDE_KEY_COUNT;
            }
        }
    }
}
} // namespace ValroVio
