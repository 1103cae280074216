/*
 * Runs the sign-in dialog and turns the broker connection it makes into the RpcSession that later
 * calls use.
 */
using System;
using System.Windows.Forms;
using GalvoZa.BMXNet;

namespace GalvoZa.WellChildModule.Utilities
{
    public class LoginProcess
    {
        /// <summary>
        /// Signs in through RpmsLoginDialog. Gives null after Cancel, a refusal (its message shown)
        /// or no connection.
        /// </summary>
        public RpcSession Login(LocalConfiguration aConfig)
        {
            RpmsLoginDialog login = new RpmsLoginDialog(aConfig);
            if (login.ShowDialog() != DialogResult.OK)
                return null;
            try
            {
                // BrokerInfo connects at this point, so a bad port or a refused sign-in throws
                // here and is caught below.
                BMXNetConnectInfo info = login.BrokerInfo();
                // A failed connection gives null without showing any message.
                if (!info.Connected)
                    return null;
                RpcSession session = new RpcSession();
                session.AuthenticatedConnectionInfo(info);
                return session;
            }
            catch (BMXNetException ex)
            {
                MessageBox.Show(ex.Message, "Unable to sign in");
                return null;
            }
        }
    }
}
