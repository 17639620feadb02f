
/// <summary>K-coin purchase panel: keeps the shop price being bought.</summary>
public class CChildKCoinUI : CChildUI
{
	private stShopPrice m_sShopPrice = null;

	public void SetShopPrice(stShopPrice sShopPrice)
	{
		m_sShopPrice = sShopPrice;
	}
}
