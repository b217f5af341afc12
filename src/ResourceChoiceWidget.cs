/*
 * Shows one resource, either stamina or shards, by activating its sprite, hiding the other one and
 * writing the amount into the first UILabel found on or under that sprite.
 */
using UnityEngine;

using TalviNia.Tags;

public partial class ResourceChoiceWidget : MonoBehaviour
{
    [RagTag(RagTags.Stamina_Sprite)]
    private UISprite staminaObject = null;

    [RagTag(RagTags.Shards_Sprite)]
    private UISprite shardsObject = null;


    /// <summary>
    /// Any other resource type matches no case and leaves both sprites and their labels as they
    /// were.
    /// </summary>
    public void SetResource(ResourceType resourceType, long resourceAmount)
    {
        switch (resourceType)
        {
            case ResourceType.Stamina:
                staminaObject.gameObject.SetActive(true);
                shardsObject.gameObject.SetActive(false);

                staminaObject.GetComponentInChildren<UILabel>().text = resourceAmount.ToString();
                break;
            case ResourceType.Shards:
                staminaObject.gameObject.SetActive(false);
                shardsObject.gameObject.SetActive(true);

                shardsObject.GetComponentInChildren<UILabel>().text = resourceAmount.ToString();
                break;
        }
    }
}
