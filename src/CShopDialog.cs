using UnityEngine.UI;

public class CShopDialog : Dialog
{
	public Text balance;

	/// <summary>
	/// Shows the ruby balance, which may change while the shop is open.
	/// </summary>
	private void Update()
	{
		balance.text = CurrencyController.GetBalance().ToString();
	}
}
