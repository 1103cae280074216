/*
 * Service request that reads a whole text file and sends its contents back over the connection as
 * the response, returning 0 on success.
 */
using System;
using System.IO;
using System.Windows.Forms;
using GalvoZa.PccPlus.Core;

namespace GalvoZa.PccPlus.Service
{
	public class FileSendRequest : ServiceRequest
	{
		private string m_fileName;

		public FileSendRequest(PccPlusInstallation anInstallation) : base(anInstallation)	
		{}

		public FileSendRequest(PccPlusInstallation anInstallation, string fileName) : base(anInstallation)
		{ 
			m_fileName = fileName;
		}

		public override int Process(PccPlusConnection aConnection)
		{
            try
            {
                aConnection.SendResponse(GenerateResponseString(m_fileName));
                return 0;
            }
            catch (Exception error)
            {
                // Any failure, such as a missing file, a null name from the one-argument
                // constructor or a send error, becomes a service exception with code -8 carrying
                // only the message.
                throw new PccPlusPrintServiceException(error.Message, -8);
            }
        }

		private string GenerateResponseString(string aFilePath)
		{
			// The whole file is read into memory before anything is sent.
			StreamReader sr = File.OpenText(aFilePath);
			string result = sr.ReadToEnd();
			sr.Close();

			return result;
		}
	}
}
