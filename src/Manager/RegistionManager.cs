using System;
using System.Xml.Serialization;
namespace TunesCare.Manager
{
	/// <summary>
	/// 注册码掩码信息类
	/// </summary>
	public class RegistionMaskInfo
	{
		/// <summary>
		/// 掩码
		/// </summary>
		public string Mask { get; set; }
		/// <summary>
		/// 掩码类型
		/// </summary>
		public RegistionTypeInfo regTypeInfo{ get; set; }
	}

	/// <summary>
	/// 注册码类型信息类
	/// </summary>
	public class RegistionTypeInfo
	{
		/// <summary>
		/// 类型名
		/// </summary>
		public string regType { get; set; }
		/// <summary>
		/// 时间限制
		/// </summary>
		public int LimitYear { get; set; }
		/// <summary>
		/// 终端限制
		/// </summary>
		public int LimitCount{ get; set; }
	}

	/// <summary>
	/// 注册码信息
	/// </summary>
	[Serializable]
	public class RegistionInfo
	{
		/// <summary>
		/// 名称
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// 注册码
		/// </summary>
		public string Code { get; set; }

		/// <summary>
		/// 注册期限
		/// </summary>
		public int LimitYear { get; set; }

		/// <summary>
		/// 注册终端数
		/// </summary>
		public int LimitCount{ get; set; }
	}
}
