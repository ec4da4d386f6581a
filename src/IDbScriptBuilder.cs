/*
 * Declares how SQL script text is produced as strings: stored-procedure code for a database, for
 * one table, or for a set of flag-chosen operations over a supplied column table, plus
 * table-creation and table-data scripts.
 */
using System.Data;

namespace DbToCode
{
	/// <summary>
	/// 数据库脚本生成接口
	/// </summary>
	public interface IDbScriptBuilder
	{
		string DbName { get; set; }
		string TableName { get; set; }
		string ID { get; set; }
		string IDType { get; set; }
		string GetPROCCode(string DbName);
		string GetPROCCode(string DbName, string TableName);
		string GetPROCCode(bool GetMaxId, bool IsHas, bool Add, bool Update, bool Delete, bool GetModel, bool GetList, DataTable columns);
		string CreateDBTabScript(string DbName);
		string CreateTabScript(string DbName, string TableName);
		/// <summary>表数据脚本: 每行一条 INSERT</summary>
		string CreateTabScriptBySQL(string DbName, string TableName);
	}
}
