/*
 * Holds a serializable reward as a currency kind plus an amount kept in an ObscuredDouble, and
 * formats that amount for display according to the currency.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class Gift
{
  public E_GiftCurrency currency;
  public ObscuredDouble value;

  public Gift(E_GiftCurrency currency, double value)
  {
    this.currency = currency;
    this.value = value;
  }

  public string GetValueDisplay()
  {
    switch (currency)
    {
      case E_GiftCurrency.Golds:
      case E_GiftCurrency.Crystals:
      case E_GiftCurrency.Fragments:
        return ((double)value).ToDecimalDisplay();
      case E_GiftCurrency.TimeTravelPotion:
      case E_GiftCurrency.GainPoint:
      case E_GiftCurrency.EventPoint:
      case E_GiftCurrency.RemoveEnemy:
        // Count-like rewards are truncated toward zero, so 2.9 shows as 2.
        return ((int)(double)value).ToString();
      case E_GiftCurrency.TotalDPS:
        // TotalDPS is stored as a fraction and shown scaled by 100, so 0.25 displays as 25.
        return (((float)(double)value) * 100f).ToString();
      default:
        // Unlisted currencies give null, so callers must handle a null label.
        return null;
    }
  }
}
