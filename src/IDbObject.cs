using System.Collections.Generic;
using System.Data;

namespace DbToCode
{
	/// <summary>
	/// 数据库对象信息接口
	/// </summary>
	public interface IDbObject
	{
		/// <summary>数据库类型: SQLServer, Oracle, OleDb</summary>
		string DbType { get; }
		DataSet Query(string DbName, string SQLString);
		int ExecuteSql(string DbName, string SQLString);
		List<string> GetDBList();
		List<string> GetTables(string DbName);
		List<string> GetViews(string DbName);
		/// <summary>
		/// 列信息: colorder, ColumnName, TypeName, Length, Preci, Scale, IsIdentity, isPK, cisNull, defaultVal
		/// </summary>
		DataTable GetColumnInfoList(string DbName, string TableName);
		void RenameTable(string DbName, string OldName, string NewName);
		void DeleteTable(string DbName, string TableName);
	}
}
