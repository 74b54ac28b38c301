/*
 * Builds a horizontally scrolling list with one item per entry of Dinos.List, cloned from Template
 * once Game.Instance.Ready is true. Every frame it marks the item nearest the scroll view's
 * horizontal centre as focused. Items for dinos that have no saved state get frozen animators and
 * NotOwnedMaterial on every renderer, and MaterialBackup puts the real materials back before each
 * re-check. The price label follows the first dino's unlock price through the Incremental OnChange
 * event and whenever the panel is enabled, and dino-type unlock events refresh the materials.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DinoListPanel : Panel
{
    public DinoListItem Template;
    public TextSource NewDinoPrice;
    public PomeloScrollRect Scroll;
    public Material NotOwnedMaterial;
    public Button CloseButton;

    private DinoListItem selectedItem;
    private List<DinoListItem> items = new List<DinoListItem>();

    public override void Start()
    {
        base.Start();

        // Unity will not start a coroutine on an inactive object, so Init runs on Game.Instance
        // and does not depend on this panel's active state.
        Game.Instance.StartCoroutine(Init());
    }

    private IEnumerator Init()
    {
        while (!Game.Instance.Ready)
        {
            yield return null;
        }

        foreach (Dino dino in Dinos.List)
        {
            // Clones share the template's parent, position and rotation. The template is disabled
            // after cloning, so it never shows up as a list entry.
            DinoListItem item = Instantiate(Template, Template.transform.position, Template.transform.rotation, Template.transform.parent);
            item.Setup(dino);
            items.Add(item);
        }

        UpdateDinoMaterials();

        Template.gameObject.SetActive(false);

        // Removing before adding keeps a single subscription, even if Init runs more than once.
        Game.Instance.Incremental.OnChange -= UpdateButton;
        Game.Instance.Incremental.OnChange += UpdateButton;
        Game.Instance.Incremental.OnUnlock -= OnUnlock;
        Game.Instance.Incremental.OnUnlock += OnUnlock;
        UpdateButton();

        // Set horizontal layout padding
        HorizontalLayoutGroup layout = Scroll.GetComponentInChildren<HorizontalLayoutGroup>();
        // Each side gets half the viewport width minus 148. For example, a 1000-wide viewport
        // gives 500 - 148 = 352 on the left and on the right.
        int padding = (int)Scroll.GetComponent<RectTransform>().rect.width / 2 - 148;
        layout.padding = new RectOffset(padding, padding, 0, 0);

        CloseButton.onClick.AddListener(Gui.Views.TopBar.DinoButton.Click);
    }

    private void OnUnlock(IncrementalUpgrade upgrade)
    {
        if (upgrade.Type == IncrementalUpgradeType.Dino)
        {
            UpdateDinoMaterials();
        }
    }

    protected override void Update()
    {
        base.Update();

        float minX = float.PositiveInfinity;
        DinoListItem newSelected = null;
        for (int i = 0; i < items.Count; i++)
        {
            // This is the distance from the scroll rect's local origin along x. The smallest
            // distance wins, and because the test is strictly less-than, a tie keeps the earlier
            // item.
            float x = Mathf.Abs(Scroll.transform.InverseTransformPoint(items[i].transform.position).x);
            if (x < minX)
            {
                minX = x;
                newSelected = items[i];
            }
        }

        // Focus flags change only when the winner changes, so at most one item is focused. With no
        // items, newSelected stays null and any previous focus is cleared.
        if (selectedItem != newSelected)
        {
            if (selectedItem != null)
            {
                selectedItem.Focus = false;
            }
            if (newSelected != null)
            {
                newSelected.Focus = true;
            }
            selectedItem = newSelected;
        }
    }

    void OnEnable()
    {
        UpdateButton();
    }

    private void UpdateButton()
    {
        // This is skipped while inactive. OnEnable calls it again, so the label catches up when
        // the panel is shown.
        if (!gameObject.activeInHierarchy) return;

        IncrementalAmount price = Game.Instance.Incremental.GetPrice(Dinos.List[0].IncrementalUpgrade);
        NewDinoPrice.SetString("Currency", GuiHelper.CurrencySprite(price.Currency));
        NewDinoPrice.SetBigNum("Amount", price.Amount);
    }

    public void UpdateClothes()
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].UpdateClothes();
        }

        UpdateDinoMaterials();
    }

    private void UpdateDinoMaterials()
    {
        for (int i = 0; i < items.Count; i++)
        {
            DinoListItem it = items[i];

            // Restoring first gives a dino that is now owned its real materials back. It also
            // means an unowned dino is backed up from its real materials, not from
            // NotOwnedMaterial.
            MaterialBackup.RestoreAll(it.gameObject);

            bool owned = Game.Instance.Incremental.FindDinoState(it.Dino.Name) != null;
            // A speed of 0 holds unowned dinos' animation still.
            it.DinoBehaviour.Animator.speed = owned ? 1 : 0;
            if (!owned)
            {
                foreach (Renderer renderer in it.GetComponentsInChildren<Renderer>(true))
                {
                    MaterialBackup.Backup(renderer);
                    renderer.sharedMaterial = NotOwnedMaterial;
                }
            }
        }
    }

    public override bool HandlesBackButton { get { return true; } }

    public override void OnBackButton()
    {
        // Back acts only while the panel is visible. It goes through the top bar's dino button, so
        // that button's open and closed look stays in step.
        if (Visible)
            Gui.Views.TopBar.DinoButton.Click();
    }
}
