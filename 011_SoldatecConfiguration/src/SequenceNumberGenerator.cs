/*
 * Hands out formatted sequence numbers kept in an XML file whose relative path comes from the
 * SequenceNumbers config section. The constructor builds a format string from prefix and
 * numberOfNumerals; each GetNextSequenceNumber call, under a named mutex, rereads the counter,
 * formats it and saves it incremented. Example: prefix "A", 4 numerals, counter 7 gives "A0007"
 * and stores 8.
 */
using System;
using System.Xml;
using System.Threading;

namespace Soldatec.Configuration
{
	public class SequenceNumberGenerator
	{
		private string sequenceName;
		private int currentNumber;
		private string configurationFileName;
		private string formatString;
		private Mutex sequenceMutex;
		private XmlDocument doc = new XmlDocument();
		public int MutexTimeout = 10000;

		public SequenceNumberGenerator(string sequenceName)
		{
			this.sequenceName = sequenceName;
			configurationFileName = 
				Reader.SafeRelativeFileName("SequenceNumbers", sequenceName, null);
			doc.Load(configurationFileName);
			string prefix = 
				doc.DocumentElement.SelectSingleNode("prefix").InnerText;
			currentNumber = 
				int.Parse(doc.DocumentElement.SelectSingleNode("currentNumber").InnerText);
			int numberOfNumerals = 
				int.Parse(doc.DocumentElement.SelectSingleNode("numberOfNumerals").InnerText);    
			formatString =	prefix + "{0:D" + numberOfNumerals + "}";
			// Naming the mutex after the sequence lets instances with the same sequence name, even
			// in other processes, share one lock.
			sequenceMutex = new Mutex(false, "SequenceNumberGenerator" + sequenceName);
		}

		public string GetNextSequenceNumber()
		{
			bool gotMutex = sequenceMutex.WaitOne(MutexTimeout,false);
			if(!gotMutex)
			{
				throw new ApplicationException("SequenceGenerator Mutex Timeout");
			}
			try
			{
				// Reread under the lock, since another instance may have advanced the stored
				// counter after this one loaded it.
				doc.Load(configurationFileName);
				currentNumber = 
					int.Parse(doc.DocumentElement.SelectSingleNode("currentNumber").InnerText);
				string result = string.Format(formatString, currentNumber);
				currentNumber++;
				XmlNode node = doc.DocumentElement.SelectSingleNode("currentNumber");
				node.InnerText = currentNumber.ToString();
				doc.Save(configurationFileName);
				return result;
			}
			finally
			{
				sequenceMutex.ReleaseMutex();
			}
		}
	}
}
