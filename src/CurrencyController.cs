/*
 * Keeps the ruby balance in PlayerPrefs, 0 until first set; each credit or debit reads it, adds or
 * subtracts, and writes it back.
 */
using UnityEngine;

/// <summary>
/// The player's rubies.
/// </summary>
public static class CurrencyController
{
	public static int GetBalance()
	{
		return PlayerPrefs.GetInt("ruby_balance", 0);
	}

	public static void CreditBalance(int value)
	{
		PlayerPrefs.SetInt("ruby_balance", GetBalance() + value);
	}

	public static void DebitBalance(int value)
	{
		PlayerPrefs.SetInt("ruby_balance", GetBalance() - value);
	}
}
