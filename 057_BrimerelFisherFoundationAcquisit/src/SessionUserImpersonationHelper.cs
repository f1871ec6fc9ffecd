using System;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace BrimerelFisher.Foundation.Acquisition
{
    public class SessionUserImpersonationHelper
    {
        #region DllImport declerations

        const uint STANDARD_RIGHTS_REQUIRED = 983040u;
        const uint TOKEN_ASSIGN_PRIMARY = 1u;
        const uint TOKEN_DUPLICATE = 2u;
        const uint TOKEN_IMPERSONATE = 4u;
        const uint TOKEN_QUERY = 8u;
        const uint TOKEN_QUERY_SOURCE = 16u;
        const uint TOKEN_ADJUST_PRIVILEGES = 32u;
        const uint TOKEN_ADJUST_GROUPS = 64u;
        const uint TOKEN_ADJUST_DEFAULT = 128u;
        const uint TOKEN_ADJUST_SESSIONID = 256u;

        static readonly uint TOKEN_ALL_ACCESS =
            STANDARD_RIGHTS_REQUIRED |
            TOKEN_ASSIGN_PRIMARY |
            TOKEN_DUPLICATE |
            TOKEN_IMPERSONATE |
            TOKEN_QUERY |
            TOKEN_QUERY_SOURCE |
            TOKEN_ADJUST_PRIVILEGES |
            TOKEN_ADJUST_GROUPS |
            TOKEN_ADJUST_DEFAULT |
            TOKEN_ADJUST_SESSIONID;

        #region DllImport declerations

        [DllImport("wtsapi32.dll", EntryPoint = "WTSQueryUserToken", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool WTSQueryUserToken(int sessionId, out IntPtr tokenHandle);

        [DllImport("advapi32.dll", EntryPoint = "DuplicateTokenEx", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool DuplicateTokenEx(IntPtr existingToken, uint desiredAccess, IntPtr tokenAttributes, SecurityImpersonationLevel impersonationLevel, TokenType tokenType, out IntPtr newToken);

        [DllImport("wtsapi32.dll", EntryPoint = "WTSEnumerateSessions", CharSet = CharSet.Auto, SetLastError = true)]
        static extern int WTSEnumerateSessions(IntPtr hServer, [MarshalAs(UnmanagedType.U4)] int Reserved, [MarshalAs(UnmanagedType.U4)] int Version, ref IntPtr ppSessionInfo, [MarshalAs(UnmanagedType.U4)] ref int pCount);

        [DllImport("wtsapi32.dll", ExactSpelling = true, SetLastError = false)]
        static extern void WTSFreeMemory(IntPtr memory);

        #endregion

        enum SecurityImpersonationLevel
        {
            SecurityAnonymous = 0,
            SecurityIdentification = 1,
            SecurityImpersonation = 2,
            SecurityDelegation = 3,
        }

        enum TokenType
        {
            TokenPrimary = 1,
            TokenImpersonation = 2,
        }

        enum WtsConnectstateClass
        {
            WTSActive,
            WTSConnected,
            WTSConnectQuery,
            WTSShadow,
            WTSDisconnected,
            WTSIdle,
            WTSListen,
            WTSReset,
            WTSDown,
            WTSInit,
        };

        struct WtsSessionInfo
        {
            public Int32 SessionID;

            [MarshalAs(UnmanagedType.LPStr)]
            public String pWinStationName;

            public WtsConnectstateClass State;
        };

        #endregion

        static WindowsIdentity SessionUser;
        static WindowsImpersonationContext PreviousContext;

        public void ImpersonateAsSessionUser()
        {
            try
            {
                if (SessionUser != null) return;

                SessionUser = new WindowsIdentity(GetCurrentUserToken());

                if (SessionUser != null)
                    PreviousContext = SessionUser.Impersonate();
            }
            catch (Exception)
            {
            }
        }

        public static string CurrentUserName
        {
            get
            {
                var windows = WindowsIdentity.GetCurrent();
                return (windows == null) ? string.Empty : windows.Name;
            }
        }

        public void UndoImpersonation()
        {
            try
            {
                if (PreviousContext == null) return;

                PreviousContext.Undo();
                PreviousContext = null;

                SessionUser = null;
            }
            catch (Exception)
            {
            }
        }

        static IntPtr GetCurrentUserToken()
        {
            IntPtr server = IntPtr.Zero;
            int returnCount = 0;

            IntPtr ppSessionInfo = IntPtr.Zero;
            Int32 dataSize = Marshal.SizeOf(typeof(WtsSessionInfo));
            int currentSession = 0;

            // enumerate sessions available on the system
            WTSEnumerateSessions(server, 0, 1, ref ppSessionInfo, ref returnCount);
            long current = ppSessionInfo.ToInt64();

            for (int i = 0; i < returnCount; i++)
            {
                WtsSessionInfo sessionInfo = (WtsSessionInfo)Marshal.PtrToStructure(new IntPtr(current), typeof(WtsSessionInfo));
                current += dataSize;

                if (sessionInfo.State == WtsConnectstateClass.WTSActive)
                {
                    currentSession = sessionInfo.SessionID;
                    break;
                }
            }

            //this frees up the memory used by WTSEnumerateSessions
            WTSFreeMemory(ppSessionInfo);
            IntPtr existingToken = IntPtr.Zero;

            if (!WTSQueryUserToken(currentSession, out existingToken))
            {
                return IntPtr.Zero;
            }

            IntPtr newToken;

            if (DuplicateTokenEx(existingToken, TOKEN_ALL_ACCESS, IntPtr.Zero, SecurityImpersonationLevel.SecurityImpersonation, TokenType.TokenPrimary, out newToken))
            {
                return newToken;
            }

            return IntPtr.Zero;
        }
    }
}
