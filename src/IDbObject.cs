using System.Data;

namespace DbToCode
{
	/// <summary>
	/// 数据库对象信息接口
	/// </summary>
	public interface IDbObject
	{
		DataSet Query(string DbName, string SQLString);
		int ExecuteSql(string DbName, string SQLString);
		DataTable GetColumnInfoList(string DbName, string TableName);
	}
}
