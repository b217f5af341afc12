/*
 * Fills one info row. Configure writes the name, requirement and description texts and shows a
 * reward sprite, or a texture loaded under the same name. It then generates one ItemView per item
 * model into the grid and grows the row's UISprite to fit them. The color helpers wrap the text
 * already in a label, so they must run after Configure.
 */
using System.Collections.Generic;
using UnityEngine;

public class InfoListElement : MonoBehaviour
{
    [SerializeField] UILabel nameLabel;
    [SerializeField] UILabel reqLabel;
    [SerializeField] UILabel descLabel;
    [SerializeField] UIGrid grid;
    [SerializeField] UIArray generator;

    [SerializeField] UISprite rewardSprite;
    [SerializeField] UITexture texture;
    
    List<ItemViewModel> ItemModels
    {
        set
        {
            // A null list leaves any views that were already generated untouched.
            if (value != null)
            {
                this.ConfigureItemViews(value);
            }
        }
    }

	public void Configure( string name, string desc, string requirement, string spriteName, List<ItemViewModel> itemModels)
    {
        if (this.nameLabel != null)
        {
            this.nameLabel.text = name;
        }

        if (this.reqLabel != null)
        {
            this.reqLabel.text = requirement;
        }

        if (this.descLabel != null)
        {
            this.descLabel.text = desc;
        }

        if (this.rewardSprite != null)
        {
            this.rewardSprite.spriteName = spriteName;
        }

        if (this.texture != null)
        {
            try
            {
                // spriteName doubles as the asset key for the texture. If loading throws, the
                // message is logged and the texture keeps what it already showed.
                var t = Singleton<Lornetro.BlackLoadingAirLocks>.Instance.GetAssetIntoMainActiveAirlock(spriteName) as Texture;
                this.texture.mainTexture = t;
                this.texture.MarkAsChanged();
            }
            catch (System.Exception e)
            {
                GARLETORDebug.LogError(e.Message);
            }                
        }
   
        this.ItemModels = itemModels;

        // One row is added on top of the item rows. For 7 items with maxPerLine 3, CeilToInt(7/3f)
        // is 3, so rows is 4 and the sprite grows by 4 × cellHeight. The growth only happens when
        // the generator has a template.
        var rows = Mathf.CeilToInt((float)itemModels.Count / grid.maxPerLine) + 1;
        
        UISprite sprite = GetComponent<UISprite>();
        
        if(generator.template != null)
        {
            sprite.height += rows * (int)grid.cellHeight;
        }
    }

    public void ChangeNameLabelColor(string hexCode)
    {
        if (this.nameLabel != null)
        {
            // This uses NGUI color markup, so hex "ff0000" and text "Bob" give "[ff0000]Bob[-]".
            // Each call adds another wrapper around the text.
            this.nameLabel.text = string.Format("[{0}]{1}[-]", hexCode, this.nameLabel.text);
        }
    }

    public void ChangeReqLabelColor(string hexCode)
    {
        if (this.reqLabel != null)
        {
            this.reqLabel.text = string.Format("[{0}]{1}[-]", hexCode, this.reqLabel.text);
        }
    }

    private void ConfigureItemViews(List<ItemViewModel> itemModels)
    {
        if (itemModels != null)
        {  
            this.generator.Generate(itemModels, this.ConfigureItemView);
            
            this.grid.Reposition();
        }
    }

    private void ConfigureItemView( ItemViewModel model, GameObject prefab)
    {
        // Each generated item copies the template's scale. The first ItemView in its children is
        // then configured with the model and null for the other two arguments.
        prefab.transform.localScale = new Vector3(generator.template.transform.localScale.x, generator.template.transform.localScale.y, generator.template.transform.localScale.z);
        var itemView = prefab.GetComponentInChildren<ItemView>();
        
        itemView.Configure(model, null, null);
    }		
}
