/*
 * Shows one fragment in a selectable scrolling list. Awake adds an instance of viewPrefab as a
 * child. Configure, which needs data already assigned, binds that child's FragmentView to the
 * model's FragmentViewModel and sets the selected and new markers. Clicks and drags are forwarded
 * to scl together with this element.
 */
using UnityEngine;
using TalviNia.Tags;

public class FragmentListElement : SelectableItemsScrollableList.SelectableListElement
{
    [SerializeField]
    protected GameObject viewPrefab;
    protected GameObject modelView;

    [RagTag("IsNew_Label")]
    private GameObject isNewLabel;

    public FragmentView FragmentView { get; private set; }
    public FragmentListElementModel FragmentModel { get; private set; }

    void Awake()
    {
        // The view is built once in Awake, before any Configure, and resetting its position and
        // scale keeps it aligned with the element.
        this.modelView = NGUITools.AddChild(this.gameObject, this.viewPrefab);
        this.modelView.transform.localPosition = Vector3.zero;
        this.modelView.transform.localScale = Vector3.one;
    }

    public override void Configure()
    {
        base.Configure();

        FragmentView = this.modelView.GetComponent<FragmentView>();
        var listElement = this.data as FragmentListElementModel;
        this.FragmentView.Configure(listElement.FragmentViewModel);
        FragmentModel = listElement;
        selectedEffect.SetActive(listElement.selected);

        // The label is set both ways on every Configure, so a reused element does not keep a stale
        // new label from earlier data.
        if (Singleton<NotificationService>.Instance.IsNewItem(listElement.FragmentViewModel.ItemInstanceId))
            isNewLabel.SetActive(true);
        else
            isNewLabel.SetActive(false);
    }

    public void OnDrag(Vector2 delta)
    {
        this.scl.OnDrag(this, delta);
    }

    public override void OnClick()
    {
        this.scl.OnItemClick(this);
    }

    public class FragmentListElementModel : SelectableItemsScrollableList.SelectableListElementModel
    {
        public FragmentListElementModel(FragmentViewModel model, bool isSelectable = true, bool isSelected = false)
        {
            this.FragmentViewModel = model;
            this.selected = isSelected;
            this.selectable = isSelectable;
        }
        public FragmentViewModel FragmentViewModel { get; private set; }
    }
}
