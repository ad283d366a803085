namespace CryptoSysPQC
{
	/// <summary>
	/// This holds the wrapper release string returned by General.NetVersion. It is separate from
	/// the DLL version number.
	/// </summary>
	static class MyConstants
	{
		/// <summary>
		/// Release version number as a string.
		/// </summary>
		public const string NET_VERSION = "01.00.00";
	}
}
