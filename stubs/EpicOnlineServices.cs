// Stand-in for the rest of the Epic Online Services C# wrapper: the types that src/Epic/OnlineServices/Achievements/OtherEOS.cs and
// the Epic.OnlineServices files in src/ declare against. Declarations only; the game makes no EOS call.
namespace Epic.OnlineServices
{
    public enum Result
    {
        Success = 0
    }
}

namespace Epic.OnlineServices.Achievements
{
    public class OnAchievementsUnlockedCallbackInfo { }
    public class OnAchievementsUnlockedCallbackV2Info { }
    public class OnQueryDefinitionsCompleteCallbackInfo { }
    public class OnQueryPlayerAchievementsCompleteCallbackInfo { }
    public class OnUnlockAchievementsCompleteCallbackInfo { }
}

namespace Epic.OnlineServices.AntiCheatClient
{
    public class OnMessageToServerCallbackInfo { }
}

namespace Epic.OnlineServices.AntiCheatCommon
{
    public class OnMessageToClientCallbackInfo { }
    public class OnClientActionRequiredCallbackInfo { }
    public class OnClientAuthStatusChangedCallbackInfo { }
}

namespace Epic.OnlineServices.Auth
{
    public class DeletePersistentAuthCallbackInfo { }
    public class LinkAccountCallbackInfo { }
    public class LoginCallbackInfo { }
    public class LoginStatusChangedCallbackInfo { }
    public class LogoutCallbackInfo { }
    public class VerifyUserAuthCallbackInfo { }
}

namespace Epic.OnlineServices.Connect
{
    public class AuthExpirationCallbackInfo { }
    public class CreateDeviceIdCallbackInfo { }
    public class CreateUserCallbackInfo { }
    public class DeleteDeviceIdCallbackInfo { }
    public class LinkAccountCallbackInfo { }
    public class LoginCallbackInfo { }
    public class LoginStatusChangedCallbackInfo { }
    public class QueryExternalAccountMappingsCallbackInfo { }
    public class QueryProductUserIdMappingsCallbackInfo { }
    public class TransferDeviceIdAccountCallbackInfo { }
    public class UnlinkAccountCallbackInfo { }
}

namespace Epic.OnlineServices.Ecom
{
    public class CheckoutCallbackInfo { }
    public class QueryEntitlementsCallbackInfo { }
    public class QueryOffersCallbackInfo { }
    public class QueryOwnershipCallbackInfo { }
    public class QueryOwnershipTokenCallbackInfo { }
    public class RedeemEntitlementsCallbackInfo { }
}

namespace Epic.OnlineServices.Friends
{
    public class AcceptInviteCallbackInfo { }
    public class OnFriendsUpdateInfo { }
    public class QueryFriendsCallbackInfo { }
    public class RejectInviteCallbackInfo { }
    public class SendInviteCallbackInfo { }
}

namespace Epic.OnlineServices.KWS
{
    public class CreateUserCallbackInfo { }
    public class PermissionsUpdateReceivedCallbackInfo { }
    public class QueryAgeGateCallbackInfo { }
    public class QueryPermissionsCallbackInfo { }
    public class RequestPermissionsCallbackInfo { }
    public class UpdateParentEmailCallbackInfo { }
}
