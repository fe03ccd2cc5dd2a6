/// <summary>
/// Runs the callback stored by Setup when closing, before the base close logic.
/// </summary>
public class RankingFirstUI : ZalvanoUIBase
{
	public delegate void CloseCB();
	private CloseCB m_cb;

	public void Setup(CloseCB p_cb)
	{
		m_cb = p_cb;
	}

	public override void OnClickCloseBtn()
	{
		m_cb();
		base.OnClickCloseBtn();
	}
}
