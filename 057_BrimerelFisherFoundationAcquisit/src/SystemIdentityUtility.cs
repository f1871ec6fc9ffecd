using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace BrimerelFisher.Foundation.Acquisition
{
	public class SystemIdentityUtility
	{
		public static Guid ToDeterministicGuid(string source)
		{
			if (string.IsNullOrEmpty(source))
			{
				return Guid.Empty;
			}

			// create a byte array of hash value
			var bytes = new SHA1CryptoServiceProvider().ComputeHash(Encoding.UTF8.GetBytes(source));

			// clip the bytes down to 16, for the guid constructor
			Array.Resize(ref bytes, 16);

			// use that to build a guid
			return new Guid(bytes);
		}

		public static string GetMd5Hash(string asciiString)
		{
			if (string.IsNullOrEmpty(asciiString))
			{
				throw new ArgumentNullException(asciiString, string.Format(null, "SystemIdentityUtility.GetMd5Hash: null or empty sourceString"));
			}

			return GetMd5Hash(new ASCIIEncoding().GetBytes(asciiString));
		}

		public static string GetMd5Hash(byte[] stream)
		{
			byte[] hash16bytes = new MD5CryptoServiceProvider().ComputeHash(stream);
			StringBuilder hash32characters = new StringBuilder(32);
			for (int i = 0; i < hash16bytes.Length; i++)
			{
				hash32characters.Append(hash16bytes[i].ToString("x2", null));
			}
			return hash32characters.ToString();
		}

		public static string LocalPcProcessorId
		{
			get
			{
				
				var processors = new ManagementClass("Win32_Processor").GetInstances();
				if (0 < processors.Count)
				{
					foreach (var processor in processors)
					{
						string processorId = processor["ProcessorID"].ToString();
						return processorId;
					}
				}
				return string.Empty;
			}
		}

		public static Guid ProcessIdentity
		{
			get
			{
				string identity = SystemIdentityUtility.LocalPcProcessorId +
					Process.GetCurrentProcess().MainModule.FileName +
					SystemIdentityUtility.GetRunningApplicationInstances().ToString(System.Globalization.CultureInfo.InvariantCulture);
				return SystemIdentityUtility.ToDeterministicGuid(identity);
			}
		}

		/// <summary>
		/// Get running instances on this app on the machine
		/// </summary>
		public static int GetRunningApplicationInstances()
		{
			var fileName = Process.GetCurrentProcess().MainModule.FileName;
			var count = 0;

			var processes = Process.GetProcesses();
			foreach (var p in processes)
			{
				try
				{
					if (p.MainModule.FileName == fileName)
						count++;
				}
				catch (Exception )
				{
					//ignored
				}
			}

			return count;
		}

		public static string IpAddressOnThisMachine
		{
			get 
			{
				string ipAddress = String.Empty;

				IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
				if (0 < host.AddressList.Length)
				{
					foreach (IPAddress ip in host.AddressList.Where(ip => AddressFamily.InterNetwork == ip.AddressFamily))
					{
						ipAddress = ip.ToString();
						break;
					}
				}
				return ipAddress;
			}
		}
	}
}
