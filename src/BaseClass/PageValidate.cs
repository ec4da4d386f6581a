using System;
using System.Text.RegularExpressions;

/// <summary>
/// 页面数据校验类
/// </summary>
public class PageValidate
{
	/// <summary>
	/// 是否整数
	/// </summary>
	public static bool IsNumber(string inputData)
	{
		return Regex.IsMatch(inputData, @"^[+-]?\d+$");
	}

	/// <summary>
	/// 是否数字（可带小数）
	/// </summary>
	public static bool IsDecimal(string inputData)
	{
		return Regex.IsMatch(inputData, @"^[+-]?\d+(\.\d+)?$");
	}

	/// <summary>
	/// 是否日期时间
	/// </summary>
	public static bool IsDateTime(string inputData)
	{
		DateTime dt;
		return DateTime.TryParse(inputData, out dt);
	}
}
