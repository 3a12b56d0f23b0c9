/*
 * Opens a TLS client connection over TCP to a remote management device. It writes scripts line by
 * line as ASCII, or firmware bytes, and reads the reply back as UTF-8 text. The sslStream and
 * client fields hold the one live connection that every send and receive method uses, so a Connect
 * overload must run before any of them. iLOMultipleSend connects and writes through SendLine, then
 * reads through Receive, then closes. DetectiLO connects, writes one probe line, reads until it
 * sees an end marker, and closes in its finally block. Most failures become strings or flags
 * rather than exceptions, and error paths close the TcpClient.
 */
namespace HPSSLConnection 
{
	using System; 
	using System.Collections;
	using System.Net.Sockets; 
	using System.Text;
	using System.Security.Cryptography.X509Certificates; 
	using System.Security.Authentication; 
	using System.Net.Security;
	using System.Diagnostics;
	
	/// <summary> 
	///  This is a basic SSL connection to iLO-4 (new SSL) test program 
	/// </summary> 
	public class Connection 
	{
		/// <summary>
		/// Each Connect call replaces these two fields, so only the most recent connection can be
		/// reached.
		/// </summary>
		SslStream sslStream;
		TcpClient client;

		#pragma warning disable 219
		
		// The following method is invoked by the RemoteCertificateValidationDelegate. 
		private bool ValidateServerCertificate( 
			object sender, 
			X509Certificate certificate, 
			X509Chain chain, 
			SslPolicyErrors sslPolicyErrors) 
		{ 
			// Accepts the server certificate only when the platform's chain and host-name checks
			// report nothing; any reported error makes AuthenticateAsClient throw
			// AuthenticationException.
			return sslPolicyErrors == SslPolicyErrors.None;
		} 
		#pragma warning restore 219

		/// <summary>
		/// leaveInnerStreamOpen is false, so closing or disposing the SslStream also closes the
		/// underlying network stream.
		/// </summary>
		public void Connect(string machineName, int port  ) 
		{
			client = new TcpClient (machineName, port );
			// Socket timeouts set here limit every blocking Read and Write later done through the
			// SslStream: 350000 ms is about 5.8 minutes for sends and 450000 ms is 7.5 minutes for
			// receives.
			client.SendTimeout = txTimeout; 
			client.ReceiveTimeout = rxTimeout; 
			sslStream = new SslStream( 
				client.GetStream(), 
				false, 
				new RemoteCertificateValidationCallback (ValidateServerCertificate), 
				null 
				); 
			try 
			{ 
				// The host name given by the caller is also the name the certificate must match.
				// No client certificates are offered, TLS 1.0 to 1.2 are allowed, and the final
				// false turns off revocation checking.
				sslStream.AuthenticateAsClient(machineName, null, SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12, false  ); 
			} 
			catch (AuthenticationException e) 
			{ 
				Console.WriteLine("Exception: {0}", e.Message); 
				if (e.InnerException != null) 
				{ 
					Console.WriteLine ("Inner exception: {0}", e.InnerException.Message); 
				} 
				Console.WriteLine ("Authentication failed - closing the connection."); 
				client.Close(); 
				// Rethrows after logging so the caller still sees the failure. Other exception
				// types, such as socket errors from the TcpClient constructor, pass through
				// without logging or closing.
				throw;
			} 
		}
		/// <summary>
		/// Flushes pending TLS data before the client is closed.
		/// </summary>
		public void DisConnect()
		{
			sslStream.Flush();
			client.Close();
		}
		/// <summary>
		/// Callers pass the sslStream and client fields as the out arguments, so the new connection
		/// lands in the fields. An authentication failure returns false with the message in Error,
		/// but errors from the TcpClient constructor still throw.
		/// </summary>
		bool Connect(string machineName, int port, out SslStream sslStream, out TcpClient client,out string Error)
		{
			client = new TcpClient (machineName, port );
			client.SendTimeout = txTimeout; 
			client.ReceiveTimeout = rxTimeout; 
			sslStream = new SslStream( 
				client.GetStream(), 
				false, 
				new RemoteCertificateValidationCallback (ValidateServerCertificate), 
				null 
				); 
			try 
			{ 
				sslStream.AuthenticateAsClient(machineName, null, SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12, false ); 
				// The string "true" signals success, the same flag convention DetectiLO returns.
				Error = "true";
				return true;
			} 
			catch (AuthenticationException e) 
			{ 
				Console.WriteLine ("ERROR: Failed to resolve iLO IP address or Fully Qualified Domain Name.\n" + e.Message); 
				if (e.InnerException != null) 
				{ 
					Console.WriteLine ("Inner exception: {0}", e.InnerException.Message); 
				} 
				Console.WriteLine ("ERROR:Authentication failed - closing the connection."); 
				sslStream.Flush();
				// this.client is the field; because callers pass that field as the out argument,
				// it is the client created just above.
				this.client.Close(); 
				Error = e.Message;
				return false;
			} 
		}
		/// <summary> 
		///  send the headers and the script to iLO and return its response
		/// </summary> 
		public string iLOMultipleSend(string[] script, string[] arrHeader, string machineName, string port, bool IsFirmwareFlash)
		{
			string respString = string.Empty;
			// SendLine connects and writes the headers and script; Receive runs only if every
			// write succeeded.
			bool retVal=SendLine(arrHeader, script, machineName, port);
			if(retVal == true)
			{
				respString  = Receive(IsFirmwareFlash);
				// An empty result means no data arrived after the first read segment, which
				// Receive always discards.
				if (string.Empty == respString)
				{
					Console.WriteLine ("\n\nERROR - Failed to receive any responses from iLO. iLO might be busy. Please retry after some time.");
					respString = "ERROR - Failed to receive any responses from iLO.";
				}
				// The connection is closed after each exchange, so every call must connect again.
				sslStream.Flush();
				client.Close();
			}
			else
			{
				respString = "ERROR - Unable to send the script to iLO. iLO might be busy.";
				// The fields may still be null if no connection was ever made.
				if (sslStream != null) sslStream.Flush();
				if (client != null) client.Close();
			}
			
			return respString;
		} 

		/// <summary>
		/// Reads until Read returns 0, an error marker appears, or an exception occurs. Each
		/// segment is stripped of chunked-transfer framing. For example, "1a\r\n&lt;data&gt;\r\n"
		/// parses "1a" as hex, which leaves "\r\n&lt;data&gt;\r\n"; that begins and ends with CRLF,
		/// so two characters come off the front and two off the end, giving "&lt;data&gt;". The
		/// first segment read is never kept.
		/// </summary>
		string Receive(bool IsFirmwareFlash) 
		{ 
			int seg = 0; 
			string returnStr=""; 
			bool firstTime = true; 
			
			
			byte[] buffer = new byte[4096]; 
			StringBuilder messageData = new StringBuilder(); 
			// one decoder for all reads: it keeps a character split between two of them
			Decoder decoder = System.Text.Encoding.UTF8.GetDecoder(); 
			
			try 
			{ 
				do 
				{ 
					// Read the data into the buffer. 
					Array.Clear(buffer,0,buffer.Length); 
					seg = sslStream.Read(buffer, 0, buffer.Length); 
					Trace.WriteLine("seg:"+seg); 
					Trace.WriteLine("firstTime:"+firstTime); 
					
					// Convert the buffer into a string and append it to the complete response recvd. 
					char[] chars = new char[decoder.GetCharCount(buffer, 0, seg)]; 
					decoder.GetChars(buffer, 0, seg, chars, 0); 
					string messageString = new string(chars); 
					
					int chunksize = messageString.Length; 
					if (chunksize > 0) 
					{ 
						int temp = messageString.IndexOf('\r'), size; 
						// temp > 0 requires at least one character before the CR, so a segment
						// that starts with CR keeps its text and skips the size removal.
						if (temp > 0 && int.TryParse(messageString.Substring(0, temp), System.Globalization.NumberStyles.AllowHexSpecifier, null, out size)) 
						{ 
							messageString = messageString.Substring(temp); 
							chunksize = messageString.Length; 
						} 
						if ((chunksize > 1 && messageString[0] == '\r' && messageString[1] == '\n' && messageString[chunksize-2] == '\r' && messageString[chunksize-1] == '\n')) 
						{ 
							messageString = messageString.Substring(2); 
							// Below five characters only the leading CRLF is removed; for example,
							// "\r\n\r\n" becomes "\r\n".
							if (chunksize >= 5) 
							{ 
								messageString = messageString.Substring(0, chunksize - 4); 
							} 
						}				 
						chunksize = messageString.Length; 
					} 
					//Bad request or Not implemented error 
					if(messageString.IndexOf("Bad Request")>0||messageString.IndexOf("Not Implemented")>0) 
					{ 
						break; 
					} 
					// Cutting three characters removes "0\r\n", on the assumption that the marker
					// ends the segment. After that cut, the second test no longer matches the same
					// marker.
					if(messageString.Contains("</RIBCL>\n\r\n0\r\n")) 
					{ 
						messageString = messageString.Substring(0, messageString.Length - 3); 
					} 
					if(messageString.Contains("\n\r\n0\r\n")) 
					{ 
						messageString = messageString.Substring(0, messageString.Length - 3); 
					} 
					// Display the data on the console. 
					if (IsFirmwareFlash) 
					{ 
						// During a firmware flash, each kept segment is also echoed to the console
						// as it arrives.
						if (!firstTime && seg != 0) 
						{ 
							Console.WriteLine (messageString); 
						} 
					}
					// Skips the first segment and the final zero-byte read.
					if (!firstTime && seg != 0)
					{ 
						messageData.Append (messageString); 
					}
					returnStr = messageData.ToString(); 
					Trace.WriteLine("Response:"+returnStr);
					firstTime = false; 
				} while (seg != 0); 
			} 
			catch(Exception ex) 
			{ 
				Trace.WriteLine("Exception:");
				Trace.Write(ex.Message);
				Trace.WriteLine("");
				messageData.Append(""); 
				messageData.Append("ERROR :" + ex.Message); 
				returnStr=messageData.ToString(); 
				sslStream.Flush();
				client.Close();
			} 
			return returnStr; 
		}
		
		/// <summary> 
		///  send BIOS/firmware update file
		/// </summary> 
		public void SendFWilo4(byte [] buffer , ref int er) 
		{
			try
			{
			   sslStream.Write (buffer);
						er =0;
			}
			catch(Exception e)
			{
				Console.WriteLine("\nError:"+e.Message);
				er=1;
				sslStream.Flush();
				client.Close();
			}
		}

		/// <summary>
		/// Performs a single Read of at most 4096 bytes over the existing connection; anything
		/// beyond that stays unread. A new decoder is used, so a character split at the buffer's
		/// end is not emitted.
		/// </summary>
		public  string iLO2SingleReceive()
		{
			
			int seg = 0; 
			string returnStr=""; 
			
			byte[] buffer = new byte[4096]; 
			StringBuilder messageData = new StringBuilder();
			String messageString=string.Empty;
			try 
			{  
				//invoke a single receive for iLO2 machines. 
				Array.Clear(buffer,0,buffer.Length); 
				seg = sslStream.Read(buffer, 0, buffer.Length); 
				Trace.WriteLine("seg:"+seg);  
				// Convert the buffer into a string and append it to the complete response recvd. 
				Decoder decoder = System.Text.Encoding.UTF8.GetDecoder(); 
				char[] chars = new char[decoder.GetCharCount(buffer, 0, seg)]; 
				decoder.GetChars(buffer, 0, seg, chars, 0); 
				messageString = new string(chars); 

		 
				messageData.Append(messageString);  
				returnStr=messageData.ToString(); 
				Trace.WriteLine("Response:"+returnStr); 
			} 
			catch(Exception ex) 
			{ 
				Trace.WriteLine("Exception:");
				Trace.Write(ex.Message);
				Trace.WriteLine("");
				messageData.Append(""); 
				messageData.Append("ERROR :" + ex.Message); 
				returnStr=messageData.ToString(); 
				sslStream.Flush();
				this.client.Close();     
			} 
			return returnStr;
		}

		/// <summary>
		/// Returns "true" when the reply contains "1.1 200 OK" after its first character, "false"
		/// for a 404, and otherwise "ERROR" or a message. The connection is made through the
		/// private Connect into the fields.
		/// </summary>
		public string DetectiLO(string ipAddress, string port, string line)
		{
			string returnStr="";
			StringBuilder messageData; 
			string Error="ERROR";
			byte[] buffer = new byte[4096]; 
			string connectError;
			Trace.WriteLine("Detecting iLO Device..");
			Trace.WriteLine(ipAddress + "\n");
			string endRIBCL = "</RIBCL>";
			try
			{
				if(Connect(ipAddress ,Convert.ToInt32(port),out sslStream,out client,out connectError))
				{
					Console.WriteLine("Negotiated cipher:"+sslStream.CipherStrength+"-bit "+sslStream.CipherAlgorithm+" with "+sslStream.HashStrength+"-bit "+sslStream.HashAlgorithm+" and "+sslStream.KeyExchangeStrength+"-bit "+sslStream.KeyExchangeAlgorithm+Environment.NewLine);
					
					ASCIIEncoding encoding = new ASCIIEncoding(); 
					//send a ribcl script parametrized with the following line
					encoding
						.GetBytes(line, 0, line.Length, buffer, 0); 
						// ASCII yields one byte per character, so line.Length is the byte count. A
						// line longer than 4096 characters makes GetBytes throw ArgumentException,
						// which the port-number handler below then reports.
						sslStream.Write(buffer, 0, line.Length); 
						Trace.WriteLine("Sending ...line: " + line.Length + " characters\n");  
						Trace.WriteLine("Waiting for Read()");
						messageData = new StringBuilder();
						Decoder decoder = System.Text.Encoding.UTF8.GetDecoder(); 
						int bytes = -1;
						do //after sending the SSL command, read back all of what the server has to say to get some info about the iLO device
						{ 
							
							bytes = sslStream.Read (buffer, 0, buffer.Length); 
							//read will blocked until bytes are recieved or timeout error (timeout error on failure)
							//if we are receiving an already arrived message nothing gets blocked, it's the first blocking call 
							//to Read() which waits for bytes to arrive
							Trace.WriteLine("SEG:--"+bytes);
							// Zero bytes means the server closed the stream before any end marker
							// arrived.
							if(bytes==0){
								Trace.WriteLine("checkDevice: No more data to read on the SSL stream from system:"+ipAddress);
							returnStr=""; Error = "ERROR: Unable to read data on the SSL stream from server :"+ipAddress;break;
							}
							//read SSL response as many times as needed to parse it out.
							//char some array with the number of characters 
							char[] chars = new char[decoder.GetCharCount(buffer, 0, bytes)]; 
							decoder.GetChars(buffer, 0, bytes, chars, 0); 
							messageData.Append(chars); 
							returnStr = messageData.ToString(); 
							Trace.WriteLine("Ch_ilo3_dev: Read string\n"+returnStr);
							// Any of these markers ends reading. Otherwise the loop continues
							// until "<END_RIBCL/>" appears, because continue jumps to the bytes !=
							// 0 test, which is true here.
							if(returnStr.IndexOf("Bad Request")>0||returnStr.IndexOf("Not Implemented")>0|| returnStr.IndexOf("</HTML>")>0 ||returnStr.IndexOf("Connection: close")>0 ||returnStr.IndexOf(endRIBCL)!=-1	)
						
							{
								break;
							}
							else if (returnStr.IndexOf("<END_RIBCL/>")==-1)
							{ 
								continue;
							} 
							else 
							{
								break; 
							} 
						} while (bytes !=0 ); 
						if(bytes==-1)
						{
						Error = "\nERROR: Unable to get response from server.Unable to connect or Detect iLO for: "+ipAddress;
						Console.WriteLine("\nERROR: Unable to get response from server : "+ipAddress);
						}
						// The 404 check comes first, so a reply containing both a 404 and a 200
						// status yields "false".
						if (returnStr.Contains("HTTP/1.1 404 Not Found")) 
						{
							Error="false";
						} 
						else if (returnStr.IndexOf("1.1 200 OK") > 0) 
						{ 
							Error = "true"; 
						}
				}
			}
			catch (ArgumentException e)
			{
				// ArgumentException includes ArgumentOutOfRangeException, which TcpClient throws
				// for a port outside 1-65535.
				Error = "\nERROR: Unable to connect or Detect iLO for: "+ipAddress +"\nException:" + e.Message;
				Error += "\nValid Port numbers are :1-65535";
				
			}
			catch (Exception e)
			{
				Trace.WriteLine("DetectiLO: Read exception with IP:"+ipAddress);
				Error= "\nERROR: Unable to connect or Detect iLO for: "+ipAddress +"\nException:" + e.Message;
			}
			finally
			{
				
				// Closing here in finally means DetectiLO never leaves a connection open; later
				// sends need a new Connect.
				if (client != null) client.Close();
				if (sslStream != null) sslStream . Close();
				
			}
			
			return Error;
			
			
		}

		/// <summary> 
		/// Send the ribcl script for iLO2 systems 
		/// </summary> 
		public void iLOSingleSend(string line) 
		{	 
			// Lines longer than 6096 characters make GetBytes throw; the error is printed and the
			// connection is closed.
			byte[] buffer = new byte[6096]; 
			
			try
			{
				//send the script 
				Trace.WriteLine("Sending ...line: " + line.Length + " characters\n");  

				ASCIIEncoding encoding = new ASCIIEncoding(); 
				encoding.GetBytes(line, 0, line.Length, buffer, 0); 
				sslStream.Write (buffer, 0, line.Length); 

			} 
			catch(Exception ex)
			{
				Trace.WriteLine("Exception:");
				Trace.Write(ex.Message);
				Trace.WriteLine("");
				Console.WriteLine ("ERROR:" + ex.Message); 
				sslStream.Flush();
				client.Close();
			}			
		} 

		/// <summary> 
		///  send BIOS/firmware update file
		/// </summary> 
		public string SendFW(byte [] buffer, int count, ref int er) 
		{
			
			string returnStr="";
			try
			{
				
				// Writes the data in 4096-byte slices. For count 10000 the slices are 4096, 4096
				// and 1808 bytes at offsets 0, 4096 and 8192, and the trace reports 4096, 8192 and
				// 12288.
				for(int i=0;i<count;i+=4096)
				{
					Trace.WriteLine(now+": " + (i+4096).ToString("0000000") + " sent.");
				sslStream.Write (buffer,i,Math.Min(4096,count-i));
					
				}
				er =0;
			}
			catch(Exception ex)
			{
				Trace.WriteLine("Exception:");
				Trace.Write(ex.Message);
				Trace.WriteLine("");
				returnStr= "ERROR:" + ex.Message; 
				er = 1;
				sslStream.Flush();
				client.Close();
			}
			return returnStr;
		}
		/// <summary>
		/// Performs one Read of up to 2048 bytes. len receives the byte count, not the character
		/// count, and is 0 once the peer has closed. The caller's buffer must hold the decoded
		/// characters from index 0.
		/// </summary>
		public void ReceiveFW(ref int len, ref char[] buffer) 
		{
			byte[] rbuf= new byte[2048];
			len = sslStream.Read (rbuf, 0, rbuf.Length); 

			Decoder decoder = System.Text.Encoding.UTF8.GetDecoder(); 
			decoder.GetChars(rbuf, 0, len, buffer, 0);

		}
		/// <summary> 
		/// Sends the given ribcl script to the iLO (2,3,4)system
		/// </summary> 
		bool SendLine(string[] arrHeader, string[] script, string ipAddress, string port) 
		{	 
			
			string retStr = string.Empty; 
			bool retValue = false;
			try
			{
				//open a SSL negotiated stream to connect to iLO
				retValue=Connect(ipAddress, Convert.ToInt32(port), out sslStream, out client, out retStr);
			}
			catch(Exception ex)
			{
				Trace.WriteLine("Exception:");
				Trace.Write(ex.Message);
				return false;
				
				
			}
			if (retValue == true)
			{
				byte[] buffer = new byte[4096]; 
			
				try
				{
					Console.WriteLine("\nSending script...");
					for (int nHeader=0;nHeader<arrHeader.Length ;nHeader++ ) 
					{ 
					
						string Buff = arrHeader[nHeader]; 
						ASCIIEncoding encoding = new ASCIIEncoding(); 
						encoding.GetBytes(Buff, 0, Buff.Length, buffer, 0); 
					
						sslStream.Write (buffer, 0, Buff.Length); 
						Trace.WriteLine("\nSending header...line:\n " + Buff +"\n");  
				   
					} //Loop which sends out the header information
					// Clear the buffer (send only one command at time)
					Array.Clear(buffer,0,buffer.Length);
					for(int i=0; i<script.Length; i++) 
					{ 
						string Buff = script[i] +"\n";
						ASCIIEncoding encoding = new ASCIIEncoding(); 
						encoding.GetBytes(Buff, 0, Buff.Length, buffer, 0); 
				    
						sslStream.Write (buffer, 0, Buff.Length); 
						Trace.WriteLine("\nSending script...line: " + Buff.Length + " characters\n");  
				   
					} //Loop which sends out the script we have
					Console.WriteLine ("Waiting for Response...\n");
				}
				catch(Exception ex)
				{
					Trace.WriteLine("Exception:");
					Trace.Write(ex.Message);
					Trace.WriteLine("");
					Console.WriteLine ("ERROR: SSL write failed. Failed to send an SSL response from iLO. Connection Terminated: reason \"" + ex.Message + "\""); 
					sslStream.Flush();
					client.Close();
					return false;
				}
			}
			else
			{
				return false;
			}
		
			return true; 
		} 
		/// <summary> 
		/// Sends the given ribcl script to the iLO system
		/// </summary> 
		bool SendLine(string[] script, string ipAddress, string port) 
		{	 
			string retStr = string.Empty; 
			bool retValue = Connect(ipAddress, Convert.ToInt32(port), out sslStream, out client, out retStr);
			
			if (retValue == true)
			{
				byte[] buffer = new byte[4096]; 
			
				try
				{
					Console.WriteLine("\nSending script...");
					Array.Clear(buffer,0,buffer.Length);
					for(int i=0; i<script.Length; i++) 
					{ 
					
						string Buff = script[i] +"\n";
						ASCIIEncoding encoding = new ASCIIEncoding(); 
						encoding.GetBytes(Buff, 0, Buff.Length, buffer, 0); 
				    
						sslStream.Write (buffer, 0, Buff.Length); 
						Trace.WriteLine("\nSending script...line: " + Buff.Length + " characters\n");  
				   
					} 
					Console.WriteLine ("Waiting for Response...\n"); 
				}
				catch(Exception ex)
				{
					Trace.WriteLine("Exception:");
					Trace.Write(ex.Message);
					Trace.WriteLine("");
					Console.WriteLine ("Exception:" + ex.Message); 
					sslStream.Flush();
					client.Close();
					return false;
				}
			}
			return retValue; 
		} 
		/// <summary> 
		/// Time Out value for the Send 
		/// </summary> 
		private int txTimeout = 350000; 
		/// <summary> 
		/// Time Out value for the Receive 
		/// </summary> 
		private int rxTimeout = 450000; 
		Hashtable certificateErrors = new Hashtable(); 
		/// <summary>
		/// Formats the current 24-hour time with milliseconds, for example 09:05:03:007, to stamp
		/// SendFW trace lines.
		/// </summary>
		string now
		{
			get
			{
				string ss = "";
				ss += System.DateTime.Now.Hour.ToString("00") + ":";
				ss += System.DateTime.Now.Minute.ToString("00") + ":";
				ss += System.DateTime.Now.Second.ToString("00") + ":";
				ss += System.DateTime.Now.Millisecond.ToString("000");
				return ss;
			}
			}
	}

} // end namespace
