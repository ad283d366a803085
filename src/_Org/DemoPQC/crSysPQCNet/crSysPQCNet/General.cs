using System;
using System.Text;
using System.Runtime.InteropServices;
/*---DllDocKind Wrapper-start---*/

namespace CryptoSysPQC
{

	/// <summary>
	/// General functions module.
	/// </summary>
	public class General
	{
		[DllImport("diCrPQC.dll")]
		static extern int PQC_Version();

		[DllImport("diCrPQC.dll")]
		static extern int PQC_DllInfo( StringBuilder sbOutput, int nOutChars, int nOptions );

		[DllImport("diCrPQC.dll")]
		static extern int PQC_ModuleName( StringBuilder sbModuleName, int nLen, int reserved = (int)0 );

		[DllImport("diCrPQC.dll")]
		static extern int PQC_ErrorLookup( StringBuilder sbOutput, int nOutChars, int nErrCode );

		/// <summary>
		/// Private constructor, because the class exposes only static members.
		/// </summary>
		General() { }

		/*---DllDocKind Functions-start---*/
		/*---DllDocFuncs-start---*/
		/*---DllDocDotNetFuncs-start---*/

		/// <summary>
		/// Returns the version number of the DLL.
		/// </summary>
		/// <returns>The version number is formatted as an integer value so <c>VVRRBB</c>,
		/// where <c>VV</c> is the major version (e.g. 2), <c>RR</c> is the current release
		/// (e.g. 0) and <c>BB</c> is the build number.
		/// </returns>
		public static int Version()
		{
			int ret = PQC_Version();
			return ret;
		}

		/// <summary>
		/// Returns the release version of the .NET wrapper.
		/// </summary>
		/// <returns>The release version number as a string.
		/// </returns>
		public static string NetVersion()
		{
			// This is the wrapper's own release string. It is not read from the DLL, so it can
			// differ from Version().
			return MyConstants.NET_VERSION;
		}

		/// <summary>
		/// Returns <c>PQC</c> information string.
		/// </summary>
		/// <returns>Information string about loaded DLL.</returns>
		public static string DllInfo()
		{
			// The first call with a null buffer returns the length needed. The result of the
			// filling call is not used.
			int nLen = PQC_DllInfo( null, 0, (int)0 );
			var sb = new StringBuilder( nLen );
			PQC_DllInfo( sb, sb.Capacity, (int)0 );
			return sb.ToString( );
		}

		/// <summary>
		/// Returns the name of the loaded DLL.
		/// </summary>
		/// <returns>Module name of the loaded DLL.</returns>
		public static string ModuleName()
		{
			int nLen = PQC_ModuleName( null, 0, (int)0 );
			var sb = new StringBuilder( nLen );
			PQC_ModuleName( sb, sb.Capacity, (int)0 );
			return sb.ToString();
		}

		/// <summary>
		/// Returns descriptive text corresponding to error code number <paramref name="errCode"/>.
		/// </summary>
		/// <param name="errCode">Error code number from <c>PQC</c>.</param>
		public static string ErrorLookup( int errCode )
		{
			int nOutChars = (int)128;
			StringBuilder sb = new StringBuilder( nOutChars );
			int ret = PQC_ErrorLookup( sb, sb.Capacity, errCode );
			// If the lookup fails, an empty string is returned rather than an exception. This
			// matters because PqcErrorException calls this method while it builds its message.
			if ( ret > (int)0 )
				return sb.ToString();
			else
				return String.Empty;
		}
		/*---DllDocDotNetFuncs-end---*/

		/*---DllDocFuncs-end---*/
		/*---DllDocKind Functions-end---*/
	}

}
/*---DllDocKind Wrapper-end---*/
