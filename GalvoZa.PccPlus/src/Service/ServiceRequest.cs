/*
 * Base for service requests: it holds the installation, and its default Process leaves the
 * connection untouched and returns -1 unless a subclass overrides it.
 */
using GalvoZa.PccPlus.Core;

namespace GalvoZa.PccPlus.Service
{
    public class ServiceRequest
    {
        private PccPlusInstallation m_installation;

        public ServiceRequest(PccPlusInstallation anInstallation)
        { m_installation = anInstallation; }

		public virtual int Process(PccPlusConnection aConnection)
		{ return -1; }

		public PccPlusInstallation Installation()
		{ return m_installation; }
	}
}
