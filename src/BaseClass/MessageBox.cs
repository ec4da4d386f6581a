/*
 * Shows a browser alert on a Web Forms page by registering a startup script.
 */
using System.Web.UI;

/// <summary>
/// 在页面上弹出消息框
/// </summary>
public class MessageBox
{
	/// <summary>
	/// 页面载入后弹出消息
	/// </summary>
	public static void Show(Page page, string msg)
	{
		// Type and key "message" are fixed, so only the first message registered per page is
		// shown.
		page.ClientScript.RegisterStartupScript(page.GetType(), "message", "<script language=\"javascript\" defer>alert('" + msg + "');</script>");
	}
}
