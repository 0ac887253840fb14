// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices, which MonoGame does not ship.
// Only the members Game1 calls. No Live account is ever signed in, so Game1's own checks keep
// purchasing and messaging out of reach; the marketplace and the message composer buy and send
// nothing. The storage device selector completes at once with the one StorageDevice there is.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum GamerPrivilegeSetting
    {
        Blocked,
        FriendsOnly,
        Everyone
    }

    public class GamerPrivileges
    {
        public GamerPrivilegeSetting AllowCommunication { get { return GamerPrivilegeSetting.Blocked; } }
        public bool AllowPurchaseContent { get { return false; } }
    }

    public class Gamer
    {
        private static readonly SignedInGamerCollection sm_signedIn = new SignedInGamerCollection();

        public static SignedInGamerCollection SignedInGamers { get { return sm_signedIn; } }
    }

    public class SignedInGamer : Gamer
    {
        private readonly GamerPrivileges m_privileges = new GamerPrivileges();

        public PlayerIndex PlayerIndex { get; private set; }
        public bool IsSignedInToLive { get { return false; } }
        public GamerPrivileges Privileges { get { return m_privileges; } }
    }

    /// <summary>
    /// Nobody signs in here, so the collection stays empty and the indexer answers null.
    /// </summary>
    public class SignedInGamerCollection : IEnumerable<SignedInGamer>
    {
        private readonly List<SignedInGamer> m_gamers = new List<SignedInGamer>();

        public SignedInGamer this[PlayerIndex index]
        {
            get { return m_gamers.Find(g => g.PlayerIndex == index); }
        }

        public IEnumerator<SignedInGamer> GetEnumerator()
        {
            return m_gamers.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public static class Guide
    {
        private class CompletedResult : IAsyncResult
        {
            public object AsyncState { get; set; }
            public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(true); } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            IAsyncResult result = new CompletedResult { AsyncState = state };
            if (callback != null)
            {
                callback(result);
            }
            return result;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return new StorageDevice();
        }

        public static void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients)
        {
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }
}
