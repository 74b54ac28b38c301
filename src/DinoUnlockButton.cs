/*
 * A world-anchored button that places itself at the housing position plus Offset and buys a dino
 * when pressed. UpdateState must be called from outside: it shows the button only while the first
 * dino's upgrade can be bought and refreshes its price.
 */
using UnityEngine;
using UnityEngine.UI;

public class DinoUnlockButton : BuildingHUDBase
{
    public Button Button;
    public TextSource DinoCost;

    public Vector3 Offset;

    public GameObject Tutorial;

    public override void Start()
    {
        base.Start();

        Button.onClick.AddListener(Game.Instance.BuyDino);
    }

    protected override void Update()
    {
        base.Update();

        if (!Game.Instance.Ready)
        {
            return;
        }
        
        Position(Game.Instance.World.Housing.transform.position + Offset);
    }

    public void UpdateState()
    {
        bool canUnlock = Game.Instance.Incremental.CanBuy(Dinos.List[0].IncrementalUpgrade);
        if (canUnlock)
        {
            if (!Visible) Show();

            // The tutorial hint appears only while no dino is owned yet.
            Tutorial.SetActive(Game.Instance.Incremental.DinosTotal == 0);

            // Calling Update directly sets the position right away instead of waiting for the next
            // frame.
            Update();
            IncrementalAmount price = Game.Instance.Incremental.GetPrice(Dinos.List[0].IncrementalUpgrade);
            DinoCost.SetString("Currency", GuiHelper.CurrencySprite(price.Currency));
            DinoCost.SetBigNum("Amount", price.Amount);
            DinoCost.Apply();
        }
        else
        {
            if (Visible) Hide();
        }
    }
}
