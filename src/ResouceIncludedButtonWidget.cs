/*
 * Button that shows a caption and, for a Shards or Stamina cost, the matching icon plus the
 * amount. SetButton stores the amount and picks the layout: with a resource, the caption is
 * left-aligned beside the icon and amount; with None, it is centred and the icon and amount are
 * hidden.
 */
using UnityEngine;

using TalviNia.Tags;
using Lornetro;

public class ResouceIncludedButtonWidget : MonoBehaviour
{
    [RagTag(RagTags.Button_Label)]
    private UILabel buttonLabel;

    [RagTag(RagTags.Button_Icon_Stamina)]
    private UISprite buttonIconStamina;

    [RagTag(RagTags.Button_Icon_Shard)]
    private UISprite buttonIconShard;

    [RagTag(RagTags.Button_Amount)]
    private UILabel buttonAmount;

    /// <summary>
    /// Amount passed to the last SetButton call; it is kept even when the resource type is None and
    /// no amount is shown.
    /// </summary>
    public int activationAmount
    {
        get;
        private set;
    }

    public void SetActive(bool value)
    {
        this.gameObject.SetActive(value);
    }

    public void SetButton(string buttonText, int amount, ResourceChoiceWidget.ResourceType resourceType)
    {
        buttonLabel.text = buttonText;
        activationAmount = amount;

        if(resourceType != ResourceChoiceWidget.ResourceType.None)
        {
            this.SetIcon(resourceType);
            this.SetTextAlignment(NGUIText.Alignment.Left);

            buttonAmount.gameObject.SetActive(true);
            buttonAmount.text = activationAmount.ToString();
        }
        else
        {
            this.SetIcon(resourceType);
            this.SetTextAlignment(NGUIText.Alignment.Center);
            buttonAmount.gameObject.SetActive(false);
        }        
    }

    /// <summary>
    /// Shows at most one icon; any type other than Shards or Stamina, None included, hides both.
    /// </summary>
    private void SetIcon(ResourceChoiceWidget.ResourceType iconType)
    {
        switch (iconType)
        {
            case ResourceChoiceWidget.ResourceType.Shards:
                buttonIconShard.gameObject.SetActive(true);
                buttonIconStamina.gameObject.SetActive(false);
                break;
            case ResourceChoiceWidget.ResourceType.Stamina:
                buttonIconShard.gameObject.SetActive(false);
                buttonIconStamina.gameObject.SetActive(true);
                break;
                
            default:
                buttonIconShard.gameObject.SetActive(false);
                buttonIconStamina.gameObject.SetActive(false);
                break;
        }        
    }

    private void SetTextAlignment(NGUIText.Alignment newAlignment)
    {
        buttonLabel.alignment = newAlignment;
    }
}
