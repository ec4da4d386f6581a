namespace DbToCode
{
	/// <summary>
	/// 主窗体右侧所显示的工作区
	/// </summary>
	public enum FormState
	{
		DBManage,	//数据库管理器
		DBQuery,	//查询分析器
		DbToCode	//代码生成器
	}
}
