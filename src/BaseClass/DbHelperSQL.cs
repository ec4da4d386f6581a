/*
 * Runs SQL text and stored procedures against SQL Server through static calls. Each call opens its
 * own SqlConnection in a using block, prepares the command in PrepareCommand and disposes the
 * connection when the call ends. GetMaxID and Exists reduce to GetSingle. The rows-affected
 * overload of RunProcedure differs from its Oracle and OleDb counterparts: it returns the
 * procedure's RETURN value and reports the affected rows through the out parameter.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

/// <summary>
/// 数据访问基础类(基于SQL Server)
/// 连接字符串取自配置文件 appSettings 的 ConnectionString
/// </summary>
public abstract class DbHelperSQL
{
	/// <summary>
	/// Every connection uses this string; it is null when the appSettings key is absent.
	/// </summary>
	public static string connectionString = ConfigurationManager.AppSettings["ConnectionString"];

	/// <summary>
	/// 字段的最大值加一，表为空时为1
	/// </summary>
	public static int GetMaxID(string FieldName, string TableName)
	{
		// An empty table makes max(...)+1 NULL, which becomes null in GetSingle and yields 1; with
		// 99 as the largest value the result is 100.
		object obj = GetSingle("select max(" + FieldName + ")+1 from " + TableName);
		return obj == null ? 1 : int.Parse(obj.ToString());
	}

	/// <summary>
	/// 查询结果（count）不为0时返回true
	/// </summary>
	public static bool Exists(string strSql, params SqlParameter[] cmdParms)
	{
		object obj = GetSingle(strSql, cmdParms);
		// A null scalar or a count of 0 gives false, and any other integer, such as 2, gives true.
		return obj != null && int.Parse(obj.ToString()) != 0;
	}

	/// <summary>
	/// 执行SQL语句，返回影响的记录数
	/// </summary>
	public static int ExecuteSql(string SQLString, params SqlParameter[] cmdParms)
	{
		using (SqlConnection connection = new SqlConnection(connectionString))
		{
			return PrepareCommand(connection, SQLString, CommandType.Text, cmdParms).ExecuteNonQuery();
		}
	}

	/// <summary>
	/// 执行查询，返回第一行第一列（空值为null）
	/// </summary>
	public static object GetSingle(string SQLString, params SqlParameter[] cmdParms)
	{
		using (SqlConnection connection = new SqlConnection(connectionString))
		{
			object obj = PrepareCommand(connection, SQLString, CommandType.Text, cmdParms).ExecuteScalar();
			return obj == DBNull.Value ? null : obj;
		}
	}

	/// <summary>
	/// 执行查询，返回DataSet
	/// </summary>
	public static DataSet Query(string SQLString, params SqlParameter[] cmdParms)
	{
		using (SqlConnection connection = new SqlConnection(connectionString))
		{
			DataSet ds = new DataSet();
			new SqlDataAdapter(PrepareCommand(connection, SQLString, CommandType.Text, cmdParms)).Fill(ds, "ds");
			return ds;
		}
	}

	/// <summary>
	/// 执行存储过程，返回存储过程的返回值（RETURN）
	/// </summary>
	public static int RunProcedure(string storedProcName, IDataParameter[] parameters, out int rowsAffected)
	{
		using (SqlConnection connection = new SqlConnection(connectionString))
		{
			SqlCommand command = PrepareCommand(connection, storedProcName, CommandType.StoredProcedure, parameters);
			// The return-value parameter is added after the caller's parameters. Its Value is
			// filled only once ExecuteNonQuery completes, so the cast must follow the call. A
			// procedure that ends without an explicit RETURN reports 0.
			SqlParameter result = command.Parameters.Add("ReturnValue", SqlDbType.Int);
			result.Direction = ParameterDirection.ReturnValue;
			rowsAffected = command.ExecuteNonQuery();
			return (int)result.Value;
		}
	}

	/// <summary>
	/// 执行存储过程，返回DataSet
	/// </summary>
	public static DataSet RunProcedure(string storedProcName, IDataParameter[] parameters, string tableName)
	{
		using (SqlConnection connection = new SqlConnection(connectionString))
		{
			DataSet ds = new DataSet();
			new SqlDataAdapter(PrepareCommand(connection, storedProcName, CommandType.StoredProcedure, parameters)).Fill(ds, tableName);
			return ds;
		}
	}

	private static SqlCommand PrepareCommand(SqlConnection connection, string cmdText, CommandType cmdType, IDataParameter[] cmdParms)
	{
		connection.Open();
		SqlCommand cmd = new SqlCommand(cmdText, connection);
		cmd.CommandType = cmdType;
		// parameters must not be null, and each element must be a SqlParameter. Input parameters
		// left at null are bound as DBNull.Value; output and return parameters keep their null
		// value.
		foreach (IDataParameter parm in cmdParms)
		{
			if (parm.Value == null && parm.Direction == ParameterDirection.Input)
				parm.Value = DBNull.Value;
			cmd.Parameters.Add(parm);
		}
		return cmd;
	}
}
