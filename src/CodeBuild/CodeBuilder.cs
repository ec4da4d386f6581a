namespace LTP.CodeBuild
{
	// PLACEHOLDER: written for real by the issue "Code generator".
	public class CodeBuilder
	{
		public CodeBuilder(DbToCode.IDbObject dbobj) { }
		public string DbConnectStr, DbName, TableName, NameSpace, ModelName, Folder, ID, IDType;
		public string DbTypeToCS(string dbtype) { return dbtype; }
		public string CreatModel() { return ""; }
		public string GetDALCodeSQL(bool GetMaxId, bool Exists, bool Add, bool Update, bool Delete, bool GetModel, bool GetList, bool isF3) { return ""; }
		public string GetDALCodeParam(bool GetMaxId, bool Exists, bool Add, bool Update, bool Delete, bool GetModel, bool GetList, bool isF3) { return ""; }
		public string GetDALCodeProc(bool GetMaxId, bool Exists, bool Add, bool Update, bool Delete, bool GetModel, bool GetList, bool isF3) { return ""; }
		public string CreatIDAL(bool GetMaxId, bool Exists, bool Add, bool Update, bool Delete, bool GetModel, bool GetList, bool GetListProc) { return ""; }
		public string CreatDALFactory() { return ""; }
		public string GetS3BLLCode(bool GetMaxId, bool Exists, bool Add, bool Update, bool Delete, bool GetModel, bool GetList, bool GetListProc) { return ""; }
		public string GetBLLCode(bool GetMaxId, bool Exists, bool Add, bool Update, bool Delete, bool GetModel, bool GetList, bool GetListProc) { return ""; }
		public string GetWebHtmlCode(bool keys, bool add, bool show, bool table) { return ""; }
		public string GetWebCode(bool keys, bool add, bool update, bool show, bool table) { return ""; }
	}
}
