/*
 * Wraps a WindowsIdentity so callers can start and stop impersonating it, and compares users by
 * their full name. Impersonate stores the context it gets back, and Undo reverts that context and
 * clears it. Both work under a lock on the instance, so each instance holds at most one active
 * impersonation, and each successful Impersonate needs a matching Undo.
 */
using System;
using System.Security;
using System.Security.Principal;

namespace BrimerelFisher.Foundation.Acquisition
{
	/// <summary>
	/// Wraps a Windows identity and allows impersonating it.
	/// </summary>
	[Serializable]
	public sealed class UserId : IEquatable<UserId>, ICloneable
	{
		private readonly WindowsIdentity _user;
		private WindowsImpersonationContext _previousContext;

		public UserId(WindowsIdentity user)
		{
			// The value is stored before the null check, but the check throws, so _user is never
			// null on a constructed instance.
			_user = user;
			if (user == null)
			{
				throw new ArgumentNullException("user");
			}
		}

		/// <summary>
		/// Starts impersonating the user. Returns true if impersonation was started.
		/// </summary>
		public bool Impersonate()
		{
			bool impersonated = false;
			lock (this)
			{
				try
				{
					// Does nothing while a context is stored, so a second call returns false until
					// Undo clears it. Any exception from impersonation is swallowed, and the call
					// then also returns false.
					if (_user != null && _previousContext == null)
					{
						_previousContext = _user.Impersonate();
						impersonated = true;
					}
				}
				catch (InvalidOperationException)
				{
				}
				catch (SecurityException)
				{
				}
				catch (Exception)
				{
				}
			}
			return impersonated;
		}

		/// <summary>
		/// Stops impersonating the user.
		/// </summary>
		public void Undo()
		{
			lock (this)
			{
				if (_previousContext != null)
				{
					_previousContext.Undo();
					_previousContext = null;
				}
			}
		}

		public bool IsImpersonating
		{
			get
			{
				return _previousContext != null;
			}
		}

		public string DomainName
		{
			get
			{
				string[] parts = FullLogOnName.Split(new[] { '\\' });
				return parts[0];
			}
		}

		public string LogOnName
		{
			get
			{
				string[] parts = FullLogOnName.Split(new[] { '\\' });
				return parts[1];
			}
		}

		public string FullLogOnName
		{
			get
			{
				return _user.Name;
			}
		}

		public static bool operator ==(UserId firstUserId, UserId secondUserId)
		{
			if (ReferenceEquals(firstUserId, secondUserId))
			{
				return true;
			}
			if (ReferenceEquals(firstUserId, null) || ReferenceEquals(secondUserId, null))
			{
				return false;
			}
			return firstUserId.FullLogOnName == secondUserId.FullLogOnName;
		}

		public static bool operator !=(UserId firstUserId, UserId secondUserId)
		{
			return !(firstUserId == secondUserId);
		}

		public override bool Equals(object obj)
		{
			UserId other = obj as UserId;
			if (other == null)
			{
				return false;
			}
			return this == other;
		}

		public override int GetHashCode()
		{
			string name = FullLogOnName;
			return name != null ? name.GetHashCode() : 0;
		}

		public override string ToString()
		{
			return _user.Name;
		}

		public bool Equals(UserId other)
		{
			return this == other;
		}

		public object Clone()
		{
			// Builds a new identity from the same token, so the clone is a separate instance that
			// starts with no impersonation context.
			WindowsIdentity identity = new WindowsIdentity(_user.Token);
			UserId clone = new UserId(identity);
			return clone;
		}
	}
}
