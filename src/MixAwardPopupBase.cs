/*
 * Builds award items inside the "awards" containers under AwardContainer. It walks the award list
 * once across all containers, filling each up to its item limit. It uses content prefabs and
 * optional sprite overrides, then passes the full list to every container. It runs again when the
 * popup becomes visible after an orientation change.
 */
using System.Linq;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class MixAwardPopupBase : MonoBehaviour, IOrientationUpdateListener {
    protected InventoryPrefabItemInfo[] awards;

    public void SetContent() {
        if (awards == null) return;
        var container = transform.FindDeepChild("AwardContainer", false);
        // This is a lazy query, so both loops below re-run it and pick up inactive containers too.
        var awardContainers = container.GetComponentsInChildren<ItemUIContainer>(true).Where(x => x.Key == "awards");
        var sprites = ContentAssistant.main.GetPrefab<ItemSprites>("RewardItemSprites").Sprites;
        var i = 0;
        foreach (var awardContainer in awardContainers) {
            var max = awardContainer.ItemsMax;
            var awardsContainer = awardContainer.transform;
            if (awardsContainer) {
                // Removes items from an earlier call. Unity's Destroy only takes effect at the end
                // of the frame.
                foreach (Transform t in awardsContainer) {
                    Destroy(t.gameObject);
                }
                // i is not reset per container, so awards flow into the next container once one is
                // full. For example, 5 awards with limits 3 and 3 put awards 0–2 in the first and
                // 3–4 in the second.
                for (; i < awards.Length && max > 0; i++) {
                    var awardItem = awards[i];
                    var award = ContentAssistant.main.GetItem(awardItem.ContentName);
                    if (award) {
                        // Only awards with an existing prefab use a slot, and missing ones are
                        // skipped.
                        --max;
                        var item = Instantiate(award, awardsContainer);
                        var localScale = item.transform.localScale;
                        item.transform.localPosition = Vector3.zero;
                        item.transform.localScale = localScale;
                        item.name = awardItem.ItemID;
                        var text = item.GetComponentInChildren<TextMeshProUGUI>();
                        if (text) {
                            text.text = awardItem.Count.ToString();
                        }
                        // A RewardItemSprites entry with the same ItemID replaces the sprite on
                        // the child named Icon.
                        var localSprite = sprites.FirstOrDefault(x => x.ItemID == awardItem.ItemID);
                        if (localSprite != null) {
                            var image = item.transform.FindDeepChild("Icon", true).GetComponent<Image>();
                            image.sprite = localSprite.SpriteRef;
                        }
                    }
                }
            }
        }
        // Every container receives the whole award array, not just the awards placed in it.
        foreach (var awardContainer in awardContainers) {
            awardContainer.SetItemValues(awards);
        }
    }

    public void OrientationChanged(bool visible) {
        if (visible) {
            SetContent();
        }
    }
}
