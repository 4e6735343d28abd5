/*
 * Gives local code an HTTP remoting client for an object served at localhost port 27800: the
 * constructor binds the proxy type to that URL and obtains a transparent proxy, and each command
 * method forwards its arguments through that proxy and returns the remote string array.
 */
using System;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;

namespace hlds_proc_d
{
[System.Runtime.Remoting.Metadata.SoapType(XmlNamespace="http://schemas.microsoft.com/clr/nsassem/hlds_proc_d/hlds_proc_d%2C%20Version%3D1.0.1595.5419%2C%20Culture%3Dneutral%2C%20PublicKeyToken%3Daa71bf623f30a942", XmlTypeNamespace="http://schemas.microsoft.com/clr/nsassem/hlds_proc_d/hlds_proc_d%2C%20Version%3D1.0.1595.5419%2C%20Culture%3Dneutral%2C%20PublicKeyToken%3Daa71bf623f30a942")]
    public class CRemoteInterface : System.Runtime.Remoting.Services.RemotingClientProxy
    {
        public CRemoteInterface()
        {
            // The same type and URL go to both calls; _tp must be set before any command method
            // runs, since each one casts and calls through it.
            ConfigureProxy(this.GetType(), "http://localhost:27800/RemoteInterface");
            // Mono's ConfigureProxy leaves _tp null, so the transparent proxy is made here.
            _tp = System.Runtime.Remoting.RemotingServices.Connect(this.GetType(), "http://localhost:27800/RemoteInterface");
        }

        /// <summary>
        /// Hands out the transparent proxy itself, not this wrapper object.
        /// </summary>
        public Object RemotingReference
        {
            get { return(_tp); }
        }

        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/hlds_proc_d.CRemoteInterface/hlds_proc_d#ConsoleCommand")]
        public System.String [] ConsoleCommand(System.String input)
        {
            return ((CRemoteInterface)_tp).ConsoleCommand(input);
        }
    

        [System.Runtime.Remoting.Metadata.SoapMethod(SoapAction="http://schemas.microsoft.com/clr/nsassem/hlds_proc_d.CRemoteInterface/hlds_proc_d#SysCommand")]
        public System.String[] SysCommand(System.String user, System.String input)
        {
            // Forwards the same way as ConsoleCommand, passing the user name along with the input.
            return((CRemoteInterface) _tp).SysCommand(user, input);
       }
    
    }
}
