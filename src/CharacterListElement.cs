/*
 * Configure reads the base element's data as a CharacterListElementModel. Only when the model has
 * IsNormal set and holds a character does it build the UI and raise onCharacterConfigured;
 * otherwise the character view is hidden. ConfigureUI creates the CharacterView on first use and
 * refreshes the view and the selected and disabled markers. Reset drops the model before the base
 * reset.
 */
using System;
using TalviNia.Tags;
using UnityEngine;

// Class: CharacterListElement
//
// A character in a character list: shows the character (its CharacterView),
// whether it is selected or cannot be picked, and tells the list when it is
// clicked.
//
public class CharacterListElement : ExpandableListElement
{
    [SerializeField]
    protected GameObject characterViewPrefab;
    [RagTag("ViewContainer")]
    protected Transform container;
    [RagTag("DisabledSprite")]
    protected GameObject disabledSprite;

    protected CharacterView characterView;

    public event Action<PlayerCharacterViewModel> onCharacterConfigured;

    public CharacterListElementModel CharModel { get; private set; }

    public override void Configure()
    {
        base.Configure();
        CharModel = data as CharacterListElementModel;
        if (characterView != null)
        {
            // Hidden whenever the checks below stop the configuration, so an element configured
            // again shows no earlier character.
            characterView.gameObject.SetActive(CharModel != null && CharModel.IsNormal && CharModel.pCharModel != null);
        }
        if (CharModel == null || !CharModel.IsNormal || CharModel.pCharModel == null)
        {
            return;
        }

        ConfigureUI();

        if (onCharacterConfigured != null)
        {
            onCharacterConfigured(CharModel.pCharModel);
        }
    }

    protected virtual void ConfigureUI()
    {
        // Created on first use and kept; later calls only reconfigure it.
        if (characterView == null && characterViewPrefab != null)
        {
            GameObject viewGO = NGUITools.AddChild(container != null ? container.gameObject : gameObject, characterViewPrefab);
            viewGO.transform.localPosition = Vector3.zero;
            characterView = viewGO.GetComponent<CharacterView>();
        }
        if (characterView != null)
        {
            characterView.Configure(CharModel.pCharModel);
        }
        if (selectedEffect != null)
        {
            selectedEffect.SetActive(CharModel.selected);
        }
        if (disabledSprite != null)
        {
            disabledSprite.SetActive(!CharModel.selectable);
        }
    }

    // A plain character element reacts to clicks only; those that react to a
    // press as well override this.
    public virtual void OnPress(bool press)
    {
    }

    public override void Reset()
    {
        CharModel = null;
        base.Reset();
    }

    public class CharacterListElementModel : ExpandableListElementModel
    {
        public PlayerCharacterViewModel pCharModel;

        /// <summary>
        /// Builds a model for a character. The Type constructor below leaves pCharModel null, and
        /// Configure treats that as nothing to show.
        /// </summary>
        public CharacterListElementModel(PlayerCharacterViewModel model, bool isSelected, bool isSelectable = true)
        {
            this.pCharModel = model;
            this.selected = isSelected;
            this.selectable = isSelectable;
        }

        public CharacterListElementModel(Type type) : base(type)
        {
        }
    }
}
