/*
 * Opens a net.tcp client channel to a remote capture service, keeps it for later calls, and closes
 * it again. ConnectWcf builds the address from the server name and port, creates the channel from
 * an endpoint configuration, hooks fault logging and makes a first version call. The same channel
 * serves as both the session object and the file-transfer object. Close shuts down the channels
 * that ConnectWcf recorded, while ConnectWcfx builds a channel from a binding configured in code
 * instead.
 */
using System;

using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Timers;

namespace DbCapCommon
{
    public class wcfClientService
    {
        /// <summary>
        /// Setting Session or FileTransfer does not update the communication objects that Close
        /// uses; only ConnectWcf sets those.
        /// </summary>
        public object Session
        {
            get
            {
                return m_session;
            }
            set
            {
                m_session = value;
            }
        }

        public object FileTransfer
        {
            get
            {
                return m_filetransfer;
            }
            set
            { 
                m_filetransfer = value;
            }
        }
 
        public bool ConnectWcf(string servername, ref object objsession, ref object objfilesession, int port, ref int version, ref string strerrmsg)
        {
            string strFileService = "DbCaptureWCF";

            string strSessionPath = "net.tcp://" + servername + ":" + port.ToString() + "/" + strFileService;
            string strTransferPath = "net.tcp://" + servername + ":" + (port+1).ToString() + "/" + strFileService;
            try
            {


                var sessionAddress = new EndpointAddress(new Uri(strSessionPath));
                // The binding comes from the client endpoint named DbCaptureLib.WCFClient in the
                // application configuration; a missing entry throws and is caught below.
                var sessionFactory = new ChannelFactory<IWCFClient>("DbCaptureLib.WCFClient", sessionAddress);
                objsession = sessionFactory.CreateChannel();
          
                // The file-transfer reference is the same channel as the session, so the later
                // comparisons find them equal and skip the second fault handler and the second
                // Close.
                objfilesession = objsession;

                m_session = objsession;
                m_filetransfer = objfilesession;
                if (null != m_session)
                {
                    // WCF proxies implement ICommunicationObject, which provides the Faulted event
                    // and Close.
                    m_sessioncomms = (ICommunicationObject)m_session;
                }
                if (null != m_filetransfer)
                {
                    m_filetransfercomms = (ICommunicationObject)m_filetransfer;
                }

                m_sessioncomms.Faulted += new EventHandler(SessionCommsFaulted);
                if (m_session != m_filetransfer)
                {
                    m_filetransfercomms.Faulted += new EventHandler(FileTransferCommsFaulted);
                }

               // This is the first remote call; if the server cannot be reached it throws, and the
               // catch clears both ref outputs and returns false with the exception text.
               version= ((IWCFClient)m_session).wcfGetVersion();

                return true;
            }
            catch (Exception e)
            {
                strerrmsg = e.ToString();

                objsession = null;
                objfilesession = null;

                return false;
            }


        }


        private void SessionCommsFaulted(object sender, EventArgs e)
        {
            Console.WriteLine("Session comms channel in fault state");
        }

        private void FileTransferCommsFaulted(object sender, EventArgs e)
        {
            Console.WriteLine("Session comms channel in fault state");
        }

        public void Close()
        {
            // If ConnectWcf recorded no communication object, there is nothing to close.
            if (null == m_sessioncomms)
            {
                return;
            }
            try
            {
                m_sessioncomms.Close();
             }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            if (null == m_filetransfercomms)
            {
                return;
            }

            // A shared channel is closed only once, through the session object.
            if (m_filetransfer != m_session)
            {     
                try
                {
                    m_filetransfercomms.Close();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
 
         }
        #region Implementation

        /// <summary>
        /// Builds a channel with an unsecured, buffered NetTcpBinding set in code, accepting
        /// messages up to 100000000 bytes and up to 100 connections. It returns that channel, or
        /// null with the exception text in strerrmsg. Creating the channel does not contact the
        /// server.
        /// </summary>
        private static object ConnectWcfx(string servername, int port, ref string strerrmsg)
        {
           
            string strFileService = "DbCaptureWCF";
            
            string strServerPath = "net.tcp://" + servername + ":" + port.ToString() + "/" + strFileService;

            object retval;

            try
            {
                var address = new EndpointAddress(new Uri(strServerPath));

                //create the client
                var binding = new NetTcpBinding();
                binding.Security.Mode = SecurityMode.None;
                binding.TransferMode = TransferMode.Buffered;
                binding.MaxReceivedMessageSize = 100000000;
                binding.MaxConnections = 100;
                
                var factory = new ChannelFactory<IWCFClient>(binding,address);

                //call a remote method
                retval = factory.CreateChannel();
                
                return retval;

             }
            catch (Exception e)
            {
                strerrmsg = e.ToString();
                return null;
            }


        }

        #endregion

        object m_session = null;
        object m_filetransfer = null;

        /// <summary>
        /// Set only by ConnectWcf; Close checks them for null to tell whether there is anything to
        /// close.
        /// </summary>
        ICommunicationObject m_sessioncomms = null;
        ICommunicationObject m_filetransfercomms = null;

    }
}
