/*
 * Keeps a per-shell list of executed batches, each dated, and stores it in an XML file. Load reads
 * the file at most once; Add queues new entries in memory; Save appends only the entries not yet
 * written. saveIndex is the boundary between entries already in the file and new ones. Load should
 * run before any Add, because it moves that boundary to the end of the list.
 */
#region Using directives

using System;
using System.IO;
using System.Xml;
using System.Collections;

#endregion

namespace Midafen.Tmd
{
    #region Base class
    
	public class History : IEnumerable
	{
		protected string path;
		private ArrayList historyEntries = new ArrayList();
		private int saveIndex = 0;	// Stores where to start writing.
		private bool isLoaded = false;
        
		public History(string dir, string fileName) 
		{
			this.path = Path.Combine(dir,fileName);
		}
			
		/// <summary>
		/// Adds an cmd history entry.
		/// </summary>
		/// <param name="batch">the batch that has been called.</param>
		public void Add(Batch batch)
		{
			// The one-argument constructor stamps the entry with DateTime.Today.
			HistoryEntry hEntry = new HistoryEntry(batch);
			this.historyEntries.Add(hEntry);
		}

		/// <summary>
		/// Saves the cmd history.
		/// </summary>
		public void Save()
		{
			// Writes nothing when no entries were added since the last load or save. Example: 3
			// loaded and 2 added gives Count 5 and saveIndex 3, so indices 3 and 4 are written.
			if(this.historyEntries.Count > this.saveIndex)
			{
				try
				{
					// Append mode makes the file a run of HistoryEntry elements with no single
					// root element, which is why Load reads it as a fragment.
					using(FileStream fStream 
						= File.Open(this.path,FileMode.Append,FileAccess.Write,FileShare.Read))
					{
						XmlTextWriter xWriter = new XmlTextWriter(fStream,System.Text.Encoding.UTF8);
						HistoryEntry hEntry = null;
						// Beginn writing with this.saveIndex to prevent saving the same
						// entries twice, if user calls Save() more than once.
						for(int i = this.saveIndex; i < this.historyEntries.Count; i++)
						{
							hEntry = (HistoryEntry)this.historyEntries[i];
							xWriter.WriteStartElement("HistoryEntry");
							// Only the short date is written, so the time of day is not kept.
							xWriter.WriteElementString("Date",hEntry.Date.ToShortDateString());
							xWriter.WriteElementString("Batch",hEntry.Batch.ToString());
							xWriter.WriteEndElement();
						}	
						xWriter.Close();
					}
					// This is reached only after a successful write, so after an error the same
					// entries are written by the next Save.
					this.saveIndex = this.historyEntries.Count;
				}
				catch(Exception e)
				{
					ErrorBox.Show("Error saving command cmdHistory: "+e.Message);
				}
			}
		}
		
		/// <summary>
		/// Loads the cmd history.
		/// </summary>
		public void Load()
		{
			// Only load once.
			if(!this.isLoaded)
			{
				// This is set before reading, so a load that fails is not tried again.
				this.isLoaded = true;
				try
				{
					using(FileStream fStream 
						= File.OpenRead(this.path))
					{
						XmlParserContext xContext 
							= new XmlParserContext(new NameTable(),null,null,XmlSpace.Default);
						// Parsing with XmlNodeType.Element and a parser context lets the reader
						// accept several top-level HistoryEntry elements.
						XmlTextReader xReader = new XmlTextReader(fStream,XmlNodeType.Element,xContext);
						xReader.XmlResolver = null;
						while(xReader.Read())
						{
							xReader.ReadStartElement("HistoryEntry");
							string dateStr = xReader.ReadElementString("Date");
							string batchStr = xReader.ReadElementString("Batch");
							DateTime date = DateTime.Parse(dateStr);
							Batch batch = new Batch(batchStr);
							HistoryEntry hEntry = new HistoryEntry(batch,date);
							this.historyEntries.Add(hEntry);
						}
					}
				}
				catch(FileNotFoundException){}
				catch(Exception e)
				{
					ErrorBox.Show("Error loading command cmdHistory: "+e.Message);
				}
				finally
				{
					// Entries that exist at this point, including any added before Load, count as
					// saved and are never written by Save.
					this.saveIndex = this.historyEntries.Count;
				}
			}
		}
		
		public IEnumerator GetEnumerator()
		{
			return this.historyEntries.GetEnumerator();
		}
	}
    #endregion
    
    #region Sub classes
    public class CmdShellHistory : History
	{
		private static CmdShellHistory instance;
		
		private CmdShellHistory(string dir,string fileName) : base(dir,fileName){}
		
		/// <summary>
		/// Only the dir from the first call is used; later calls return that same instance.
		/// </summary>
		public static History GetInstance(string dir)
		{
			if(instance == null)
			{			
				string fileName = "history_cmd.xml";
				instance = new CmdShellHistory(dir,fileName);
				instance.path = Path.Combine(dir,fileName);	
			}
			return instance;
		}
	}

    public class PowerShellHistory : History
	{
		private static PowerShellHistory instance;
		
		private PowerShellHistory(string dir,string fileName) : base(dir,fileName){}
		
		/// <summary>
		/// Only the dir from the first call is used; later calls return that same instance.
		/// </summary>
		public static History GetInstance(string dir)
		{
			if(instance == null)
			{			
				string fileName = "history_ps.xml";
				instance = new PowerShellHistory(dir,fileName);
				instance.path = Path.Combine(dir,fileName);	
			}
			return instance;
		}
	}
    
    
    #endregion

	public class HistoryEntry
	{
		private DateTime date;
		private Batch batch;
		
		#region Constructors
		
		public HistoryEntry(Batch batch)
		{
			this.date = DateTime.Today;
			this.batch = batch;
		}

		public HistoryEntry(Batch batch, DateTime date)
		{
			this.date = date;
			this.batch = batch;
		}
		
		#endregion
		
		#region Properties
		
		public Batch Batch
		{
			get{return this.batch;}
		}
		
		public DateTime Date
		{
			get{return this.date;}
		}		

		#endregion
	}
}
