// Stand-ins for Unity Gaming Services, Unity Transport and Unity.Collections.
using Unity.Services.Relay.Models;

namespace Unity.Services.Core
{
    public static class UnityServices
    {
        public static Task InitializeAsync() => Task.CompletedTask;
    }
}

namespace Unity.Services.Authentication
{
    public class AuthenticationService
    {
        public static AuthenticationService Instance = new();

        public string PlayerId, PlayerName;

        public async Task SignInAnonymouslyAsync()
        {
            PlayerId = Guid.NewGuid().ToString("N");
            PlayerName = null;
        }

        public async Task<string> GetPlayerNameAsync() => PlayerName ??= "Player#" + Random.Shared.Next(1000, 10000);

        public async Task<string> UpdatePlayerNameAsync(string playerName) => PlayerName = playerName;
    }

    public class AuthenticationException : Exception { }
}

namespace Unity.Services.Relay.Models
{
    public class Allocation
    {
        public Guid AllocationId = Guid.NewGuid();
    }

    public class JoinAllocation : Allocation { }
}

namespace Unity.Services.Relay
{
    public class RelayServiceException : Exception { }

    public class RelayService
    {
        public static RelayService Instance = new();

        HashSet<string> joinCodes = new();

        public async Task<Allocation> CreateAllocationAsync(int maxConnections) => new Allocation();

        public async Task<string> GetJoinCodeAsync(Guid allocationId)
        {
            string joinCode = allocationId.ToString()[..6];
            joinCodes.Add(joinCode);
            return joinCode;
        }

        public async Task<JoinAllocation> JoinAllocationAsync(string joinCode) => joinCodes.Contains(joinCode) ? new JoinAllocation() : throw new RelayServiceException();
    }
}

namespace Unity.Netcode.Components
{
    /// <summary>
    /// Only the authority flag: nothing is synced here, while Netcode's NetworkTransform sends the
    /// transform to other clients.
    /// </summary>
    public class NetworkTransform : NetworkBehaviour
    {
        protected virtual bool OnIsServerAuthoritative() => true;
    }
}

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Empty body: the relay data is dropped, where Unity Transport uses it to connect through
        /// the relay.
        /// </summary>
        public void SetRelayServerData(Unity.Networking.Transport.Relay.RelayServerData serverData) { }
    }
}

namespace Unity.Networking.Transport.Relay
{
    public struct RelayServerData
    {
        public RelayServerData(Allocation allocation, string connectionType) { }
    }
}

namespace Unity.Collections
{
    public struct FixedString128Bytes
    {
        string value;

        public static implicit operator FixedString128Bytes(string value) => new FixedString128Bytes { value = value };

        public override string ToString() => value ?? "";
    }
}
