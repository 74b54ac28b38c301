/*
 * Reuses HardCurrencyPurchased's behaviour unchanged as a separately typed panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class HardCurrencyGifted : HardCurrencyPurchased
{
}
