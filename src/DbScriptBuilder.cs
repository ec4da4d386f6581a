using System.Data;

namespace DbToCode
{
	// PLACEHOLDER: written for real by the issue "Scripts and stored procedures".
	public class DbScriptBuilder : IDbScriptBuilder
	{
		public DbScriptBuilder(IDbObject dbobj) { }
		public string DbName { get; set; }
		public string TableName { get; set; }
		public string ID { get; set; }
		public string IDType { get; set; }
		public string GetPROCCode(string DbName) { return ""; }
		public string GetPROCCode(string DbName, string TableName) { return ""; }
		public string GetPROCCode(bool GetMaxId, bool IsHas, bool Add, bool Update, bool Delete, bool GetModel, bool GetList, DataTable columns) { return ""; }
		public string CreateDBTabScript(string DbName) { return ""; }
		public string CreateTabScript(string DbName, string TableName) { return ""; }
	}
}
