/*
 * Declares the callback delegate types and numeric enums for each online-service area, with one
 * namespace per area. Most callbacks come in pairs. The public delegate receives a managed info
 * object, and the internal delegate, marked StdCall, receives only a raw IntPtr, which is the
 * shape a native function pointer can call. The StdCall marking matches
 * Config.LibraryCallingConvention, so the marshalled pointer and the native library agree on how
 * arguments are passed. Enums use an int base and fix their numbers explicitly, and those marked
 * Flags are meant to be combined bitwise.
 */
using System;
using System.Linq;
using Epic.OnlineServices.Ecom;

namespace Epic.OnlineServices.Achievements
    {
    /// <summary>
    /// Handler shape for the managed side. A method or lambda taking
    /// OnAchievementsUnlockedCallbackInfo converts to it, and the internal delegate beneath it has
    /// the same name plus Internal and takes only an IntPtr.
    /// </summary>
    public delegate void OnAchievementsUnlockedCallback(OnAchievementsUnlockedCallbackInfo data);
    /// <summary>
    /// When an instance of the delegate below is marshalled into a native function pointer, this
    /// attribute makes the marshaller emit a StdCall entry point. The managed delegate behind that
    /// pointer must stay referenced for as long as native code may call it, or the garbage
    /// collector can reclaim it.
    /// </summary>
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnAchievementsUnlockedCallbackInternal(System.IntPtr data);
    /// <summary>
    /// A separate delegate type with its own V2 info type. A delegate instance of
    /// OnAchievementsUnlockedCallback cannot be passed where this type is expected, even if the
    /// method signatures look alike.
    /// </summary>
    public delegate void OnAchievementsUnlockedCallbackV2(OnAchievementsUnlockedCallbackV2Info data);
    /// <summary>
    /// Every internal IntPtr delegate here carries the same StdCall marking. Changing it on one
    /// would let that pointer's convention drift from the library's, which corrupts the stack on
    /// 32-bit x86, where conventions differ.
    /// </summary>
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnAchievementsUnlockedCallbackV2Internal(System.IntPtr data);
    /// <summary>
    /// Public shape for query-definitions completion, paired with an internal delegate that takes
    /// only a pointer.
    /// </summary>
    public delegate void OnQueryDefinitionsCompleteCallback(OnQueryDefinitionsCompleteCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnQueryDefinitionsCompleteCallbackInternal(System.IntPtr data);
    public delegate void OnQueryPlayerAchievementsCompleteCallback(OnQueryPlayerAchievementsCompleteCallbackInfo data);
    /// <summary>
    /// A method group with an OnUnlockAchievementsCompleteCallbackInfo parameter converts directly
    /// to this delegate type.
    /// </summary>
    public delegate void OnUnlockAchievementsCompleteCallback(OnUnlockAchievementsCompleteCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnUnlockAchievementsCompleteCallbackInternal(System.IntPtr data);
    }

namespace Epic.OnlineServices.AntiCheatClient
    {
    /// <summary>
    /// Invalid is 0, so a field left at its default reads as Invalid rather than quietly selecting
    /// ClientServer or PeerToPeer.
    /// </summary>
    public enum AntiCheatClientMode:int
    {
        Invalid = 0,
        ClientServer = 1,
        PeerToPeer = 2,
    }

    /// <summary>
    /// Takes AntiCheatCommon.OnMessageToClientCallbackInfo, the same type as
    /// AntiCheatServer.OnMessageToClientCallback, so one handler method with that parameter can be
    /// bound to either delegate type.
    /// </summary>
    public delegate void OnMessageToPeerCallback(AntiCheatCommon.OnMessageToClientCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnMessageToPeerCallbackInternal(System.IntPtr data);
    /// <summary>
    /// Unlike the peer callbacks around it, its info type resolves in the AntiCheatClient namespace
    /// rather than AntiCheatCommon.
    /// </summary>
    public delegate void OnMessageToServerCallback(OnMessageToServerCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnMessageToServerCallbackInternal(System.IntPtr data);
    /// <summary>
    /// Shares OnClientActionRequiredCallbackInfo with
    /// AntiCheatServer.OnClientActionRequiredCallback, so client peer handling and server handling
    /// can reuse one handler.
    /// </summary>
    public delegate void OnPeerActionRequiredCallback(AntiCheatCommon.OnClientActionRequiredCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnPeerActionRequiredCallbackInternal(System.IntPtr data);
    /// <summary>
    /// Shares OnClientAuthStatusChangedCallbackInfo with
    /// AntiCheatServer.OnClientAuthStatusChangedCallback.
    /// </summary>
    public delegate void OnPeerAuthStatusChangedCallback(AntiCheatCommon.OnClientAuthStatusChangedCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnPeerAuthStatusChangedCallbackInternal(System.IntPtr data);
    }

namespace Epic.OnlineServices.AntiCheatCommon
    {
    /// <summary>
    /// Invalid is 0, so only an explicit RemovePlayer (1) carries an action; a zero-initialized
    /// value means none.
    /// </summary>
    public enum AntiCheatCommonClientAction:int
    {
        Invalid = 0,
        /// <summary>
        /// Inform the Game Server that a specific Client must be turned off.
        /// </summary>
        RemovePlayer = 1,
    }

    /// <summary>
    /// Local and remote completion are distinct values, not bits, so a status holds one stage at a
    /// time and should be compared with equality.
    /// </summary>
    public enum AntiCheatCommonClientAuthStatus:int
    {
        Invalid = 0,
        /// <summary>
        /// Local Auth complete.
        /// </summary>
        LocalAuthComplete = 1,
        /// <summary>
        /// Remote Auth complete.
        /// </summary>
        RemoteAuthComplete = 2,
    }

    /// <summary>
    /// Test membership with (flags &amp; Admin) != 0 rather than equality, because further bits
    /// could be set alongside it; None (0) means no bit is set. Admin's long hex literal is just 1
    /// and fits the int base.
    /// </summary>
    [System.Flags]
    public enum AntiCheatCommonClientFlags : int
    {
        None = 0,
        /// <summary>
        /// The Client is running with Admin (elevated) rights.
        /// </summary>
        Admin = 0x0000000000000001,
    }

    /// <summary>
    /// Unknown is 0 and is the default, so an unset input reads as Unknown rather than
    /// MouseKeyboard.
    /// </summary>
    public enum AntiCheatCommonClientInput:int
    {
        Unknown = 0,
        /// <summary>
        /// input is mouse and keyboard
        /// </summary>
        MouseKeyboard = 1,
        /// <summary>
        /// input is from a gamepad
        /// </summary>
        Gamepad = 2,
        /// <summary>
        /// input is from a touch device
        /// </summary>
        TouchInput = 3,
    }

    /// <summary>
    /// Known platforms are numbered 1 through 8 after Unknown (0). An int outside that range can
    /// still be cast to this enum, and Enum.IsDefined reports false for it.
    /// </summary>
    public enum AntiCheatCommonClientPlatform:int
    {
        Unknown = 0,
        Windows = 1,
        Mac = 2,
        Linux = 3,
        Xbox = 4,
        PlayStation = 5,
        Nintendo = 6,
        iOS = 7,
        Android = 8,
    }

    /// <summary>
    /// There is no Invalid member: 0 is ProtectedClient, so a zero-initialized field reads as a
    /// protected client rather than as unset.
    /// </summary>
    public enum AntiCheatCommonClientType:int
    {
        /// <summary>
        /// AntiCheat protected Client
        /// </summary>
        ProtectedClient = 0,
        /// <summary>
        /// Unprotected Client
        /// </summary>
        UnprotectedClient = 1,
        /// <summary>
        /// AI in player position.
        /// </summary>
        AIBot = 2,
    }

    /// <summary>
    /// Invalid is 0, so an event must name GameEvent (1) or PlayerEvent (2) explicitly.
    /// </summary>
    public enum AntiCheatCommonEventType:int
    {
        /// <summary>
        /// Invalid event.
        /// </summary>
        Invalid = 0,
        /// <summary>
        /// Custom Game event.
        /// </summary>
        GameEvent = 1,
        /// <summary>
        /// Player event.
        /// </summary>
        PlayerEvent = 2,
    }

    /// <summary>
    /// Exclusive values, not flags. None is 0 and the default, and Downed (1) and Eliminated (2)
    /// cannot be combined.
    /// </summary>
    public enum AntiCheatCommonPlayerTakeDamageResult:int
    {
        None = 0,
        Downed = 1,
        Eliminated = 2,
    }

    /// <summary>
    /// None (0) is the default source; Player, NonPlayerCharacter and World follow as 1 through 3.
    /// </summary>
    public enum AntiCheatCommonPlayerTakeDamageSource:int
    {
        None = 0,
        Player = 1,
        NonPlayerCharacter = 2,
        World = 3,
    }

    /// <summary>
    /// A single damage kind per value; zero-initialized data reads as None.
    /// </summary>
    public enum AntiCheatCommonPlayerTakeDamageType:int
    {
        None = 0,
        PointDamage = 1,
        RadialDamage = 2,
        DamageOverTime = 3,
    }
    }

namespace Epic.OnlineServices.AntiCheatServer
    {
    /// <summary>
    /// Server-side counterpart taking the same AntiCheatCommon info type as
    /// AntiCheatClient.OnPeerActionRequiredCallback.
    /// </summary>
    public delegate void OnClientActionRequiredCallback(AntiCheatCommon.OnClientActionRequiredCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnClientActionRequiredCallbackInternal(System.IntPtr data);
    public delegate void OnClientAuthStatusChangedCallback(AntiCheatCommon.OnClientAuthStatusChangedCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnClientAuthStatusChangedCallbackInternal(System.IntPtr data);
    /// <summary>
    /// Pairs with AntiCheatClient.OnMessageToPeerCallback through the shared
    /// OnMessageToClientCallbackInfo parameter.
    /// </summary>
    public delegate void OnMessageToClientCallback(AntiCheatCommon.OnMessageToClientCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnMessageToClientCallbackInternal(System.IntPtr data);
    }

namespace Epic.OnlineServices.Auth
    {
    /// <summary>
    /// A set of options for use with  <see cref="AuthInterface.Login" />
    /// </summary>
    [System.Flags]
    public enum AuthScopeFlags : int
    {
        /// <summary>
        /// No additional rights are requested
        /// </summary>
        NoFlags = 0x0,
        /// <summary>
        /// Each scope is its own bit, so a request combines them with |. For example,
        /// BasicProfile|FriendsList|Presence is 0x1|0x2|0x4 = 0x7, and adding Email gives 0x17.
        /// </summary>
        BasicProfile = 0x1,
        FriendsList = 0x2,
        Presence = 0x4,
        FriendsManagement = 0x8,
        Email = 0x10,
    }

    /// <summary>
    /// Client is 0, so a default token type reads as Client, not User.
    /// </summary>
    public enum AuthTokenType:int
    {
        Client = 0,
        User = 1,
    }

    /// <summary>
    /// Flags enum whose only bit is NintendoNsaId (0x1); NoFlags (0) requests nothing extra.
    /// </summary>
    [System.Flags]
    public enum LinkAccountFlags : int
    {
        NoFlags = 0x0,
        NintendoNsaId = 0x1,
    }

    public delegate void OnDeletePersistentAuthCallback(DeletePersistentAuthCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnDeletePersistentAuthCallbackInternal(System.IntPtr data);
    /// <summary>
    /// Auth.OnLinkAccountCallback shares its name with Connect.OnLinkAccountCallback. A file
    /// importing both namespaces must qualify the name, or the compiler reports an ambiguous
    /// reference.
    /// </summary>
    public delegate void OnLinkAccountCallback(LinkAccountCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnLinkAccountCallbackInternal(System.IntPtr data);
    /// <summary>
    /// Function prototype definition for callbacks passed to EOS_Auth_Login
    /// </summary>
    /// <param name="data">A LoginCallbackInfo containing the output information and result</param>
    public delegate void OnLoginCallback(LoginCallbackInfo data);
    /// <summary>
    /// Also named in Connect with a different info type, so the same qualification rule applies.
    /// </summary>
    public delegate void OnLoginStatusChangedCallback(LoginStatusChangedCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnLoginStatusChangedCallbackInternal(System.IntPtr data);
    public delegate void OnLogoutCallback(LogoutCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnLogoutCallbackInternal(System.IntPtr data);
    public delegate void OnVerifyUserAuthCallback(VerifyUserAuthCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnVerifyUserAuthCallbackInternal(System.IntPtr data);
    }

namespace Epic.OnlineServices.Connect
    {
    /// <summary>
    /// Connect-side handler shape for auth expiration, paired with an internal delegate that takes
    /// only a pointer.
    /// </summary>
    public delegate void OnAuthExpirationCallback(AuthExpirationCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnAuthExpirationCallbackInternal(System.IntPtr data);
    public delegate void OnCreateDeviceIdCallback(CreateDeviceIdCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnCreateDeviceIdCallbackInternal(System.IntPtr data);
    /// <summary>
    /// Connect.OnCreateUserCallback and KWS.OnCreateUserCallback share a name but take different
    /// CreateUserCallbackInfo types, each resolved in its own namespace.
    /// </summary>
    public delegate void OnCreateUserCallback(CreateUserCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnCreateUserCallbackInternal(System.IntPtr data);
    public delegate void OnDeleteDeviceIdCallback(DeleteDeviceIdCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnDeleteDeviceIdCallbackInternal(System.IntPtr data);
    public delegate void OnLinkAccountCallback(LinkAccountCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnLinkAccountCallbackInternal(System.IntPtr data);
    /// <summary>
    /// Function prototype definition for callbacks passed to EOS_Connect_Login
    /// </summary>
    /// <param name="data">A LoginCallbackInfo containing the output information and result</param>
    public delegate void OnLoginCallback(LoginCallbackInfo data);
    /// <summary>
    /// Distinct from Auth.OnLoginStatusChangedCallback despite the same name; the parameter type is
    /// Connect's LoginStatusChangedCallbackInfo.
    /// </summary>
    public delegate void OnLoginStatusChangedCallback(LoginStatusChangedCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnLoginStatusChangedCallbackInternal(System.IntPtr data);
    public delegate void OnQueryExternalAccountMappingsCallback(QueryExternalAccountMappingsCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnQueryExternalAccountMappingsCallbackInternal(System.IntPtr data);
    public delegate void OnQueryProductUserIdMappingsCallback(QueryProductUserIdMappingsCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnQueryProductUserIdMappingsCallbackInternal(System.IntPtr data);
    public delegate void OnTransferDeviceIdAccountCallback(TransferDeviceIdAccountCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnTransferDeviceIdAccountCallbackInternal(System.IntPtr data);
    public delegate void OnUnlinkAccountCallback(UnlinkAccountCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnUnlinkAccountCallbackInternal(System.IntPtr data);
    }

namespace Epic.OnlineServices.Ecom
    {
    /// <summary>
    /// Durable is 0, so an item type left at its default reads as Durable.
    /// </summary>
    public enum EcomItemType : int
    {
        Durable = 0,
        Consumable = 1,
        Other = 2,
    }

    public delegate void OnCheckoutCallback(CheckoutCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnCheckoutCallbackInternal(System.IntPtr data);
    /// <summary>
    /// The type of delegate to call when an asynchronous QueryEntitlementsAPI operation completes
    /// </summary>
    public delegate void OnQueryEntitlementsCallback(QueryEntitlementsCallbackInfo data);
    /// <summary>
    /// As with every internal delegate here, the native side calls it with only a pointer, and
    /// converting that pointer to QueryEntitlementsCallbackInfo is what the public delegate above
    /// relies on.
    /// </summary>
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnQueryEntitlementsCallbackInternal(System.IntPtr data);
    public delegate void OnQueryOffersCallback(QueryOffersCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnQueryOffersCallbackInternal(System.IntPtr data);
    public delegate void OnQueryOwnershipCallback(QueryOwnershipCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnQueryOwnershipCallbackInternal(System.IntPtr data);
    public delegate void OnQueryOwnershipTokenCallback(QueryOwnershipTokenCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnQueryOwnershipTokenCallbackInternal(System.IntPtr data);
    public delegate void OnRedeemEntitlementsCallback(RedeemEntitlementsCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnRedeemEntitlementsCallbackInternal(System.IntPtr data);
    /// <summary>
    /// Only two states: a zero-initialized value reads as NotOwned, and any other int cast in
    /// matches neither member.
    /// </summary>
    public enum OwnershipStatus : int
    {
        NotOwned = 0,
        Owned = 1,
    }
    }

namespace Epic.OnlineServices.Friends
    {
    /// <summary>
    /// Exclusive states compared by equality. NotFriends (0) is the default, and the invite states
    /// are 1 and 2.
    /// </summary>
    public enum FriendsStatus : int
    {
        NotFriends = 0,
        InviteSent = 1,
        InviteReceived = 2,
        /// <summary>
        /// These players have accepted each other's friend request
        /// </summary>
        Friends = 3,
    }

    public delegate void OnAcceptInviteCallback(AcceptInviteCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnAcceptInviteCallbackInternal(System.IntPtr data);
    /// <summary>
    /// Its info type is named OnFriendsUpdateInfo, without the CallbackInfo suffix the other types
    /// here use.
    /// </summary>
    public delegate void OnFriendsUpdateCallback(OnFriendsUpdateInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnFriendsUpdateCallbackInternal(System.IntPtr data);
    /// <summary>
    /// Function prototype definition for callbacks passed to QueryFriends
    /// </summary>
    public delegate void OnQueryFriendsCallback(QueryFriendsCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnQueryFriendsCallbackInternal(System.IntPtr data);
    /// <summary>
    /// Function prototype definition for callbacks passed to RejectInvite
    /// </summary>
    /// <param name="data">A RejectInviteCallbackInfo containing the output information and result</param>
    public delegate void OnRejectInviteCallback(RejectInviteCallbackInfo data);
    public delegate void OnSendInviteCallback(SendInviteCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnSendInviteCallbackInternal(System.IntPtr data);
    }

namespace Epic.OnlineServices.KWS
    {
    /// <summary>
    /// Granted is 0, so a zero-initialized status reads as Granted and cannot be told apart from an
    /// explicit grant by this enum alone.
    /// </summary>
    public enum KWSPermissionStatus : int
    {
        Granted = 0,
        Rejected = 1,
        Pending = 2,
    }

    /// <summary>
    /// Name shared with Connect.OnCreateUserCallback; code importing both namespaces must qualify
    /// it.
    /// </summary>
    public delegate void OnCreateUserCallback(CreateUserCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnCreateUserCallbackInternal(System.IntPtr data);
    public delegate void OnPermissionsUpdateReceivedCallback(PermissionsUpdateReceivedCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnPermissionsUpdateReceivedCallbackInternal(System.IntPtr data);
    public delegate void OnQueryAgeGateCallback(QueryAgeGateCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnQueryAgeGateCallbackInternal(System.IntPtr data);
    public delegate void OnQueryPermissionsCallback(QueryPermissionsCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnQueryPermissionsCallbackInternal(System.IntPtr data);
    public delegate void OnRequestPermissionsCallback(RequestPermissionsCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnRequestPermissionsCallbackInternal(System.IntPtr data);
    /// <summary>
    /// Last pair in the KWS group, with the same public/internal shape as its neighbours.
    /// </summary>
    public delegate void OnUpdateParentEmailCallback(UpdateParentEmailCallbackInfo data);
    [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.StdCall)]
    internal delegate void OnUpdateParentEmailCallbackInternal(System.IntPtr data);
    }
