/*
 * Keeps a serializable list of FileObject entries, split into selected and unselected views that
 * are rebuilt and sorted by Name on each read. Entries arrive through Add, which checks the
 * license and raises the added event; through ReadDirectory, which scans a folder; or through
 * Load, which replaces the whole list from an XML file and then raises the loaded event. Lookups
 * by file name go through the string indexer and IndexOf, which share the same matching rule.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;

using System.Windows;
using BrasaTro.TalsaVio.Controls.ScriptEditor.Exceptions;
using BrasaTro.TalsaVio.Controls.ScriptEditor.Events;
using Brasatro.Talsavio.Licensing.Licensevalidation;
using LicenseException = BrasaTro.TalsaVio.Controls.ScriptEditor.Exceptions.LicenseException;

namespace BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration
{
	[Serializable]
	public class FileCollection : CollectionBase,IEnumerable<FileObject>, INotifyPropertyChanged
	{
		#region event
		
		public event FileSystemListEventHandler OnFileSystemObjectAdded;
		public event FileSystemListEventHandler OnFileSystemObjectRemoved;
		public event FileSystemListEventHandler OnFileListLoaded;
		#endregion
		
		#region private members
		internal InternalLicenseValidation InternalLicenseValidation { get; set; } = new InternalLicenseValidation();
		
		private bool isLicenced;
		
		#endregion
		#region public members
		
		/// <summary>
		/// Counts selected entries whose FileName equals the argument and returns true only when
		/// that count is zero.
		/// </summary>
		public bool FileIsSelected(string sFileName)
		{
			int xCount;
			
			try
			{ 
				 xCount =  	  this.AsEnumerable()
							.Where(c =>
				        			c.IsSelected == true &&
				        			c.FileName == sFileName)
				        	.OrderBy(c => c.Name).Count();
			}
			catch (NullReferenceException ex)
			{xCount = 0;}
			  
			return	(xCount==0?true:false);
		}
		public bool IsLicenced
		{
			get { return isLicenced; }
			set { isLicenced = value; }
		}
		/// <summary>
		/// Each read builds a new ObservableCollection, so adding to or removing from the returned
		/// collection does not change this list.
		/// </summary>
		public ObservableCollection<FileObject> Selectedfiles 
		{
			get 
			{
				try
				{
					IEnumerable <FileObject> xIEnumerable = this.AsEnumerable()
						.Where(c => c.IsSelected == true).OrderBy(c => c.Name);
					
					// An empty match is routed to the catch block, which also yields an empty
					// collection.
					if (xIEnumerable.Count()==0)
					{throw new NullReferenceException();}
					
					return new ObservableCollection<FileObject>(xIEnumerable);
				}
				catch (NullReferenceException ex)
				{return new ObservableCollection<FileObject>();}
			}
			
		}
		
		public ObservableCollection<FileObject> FileList 
		{
			get 
			{
				IEnumerable <FileObject> xIEnumerable;
				
				
				try
				{
					xIEnumerable = this.AsEnumerable()
						.Where(c=>c.IsSelected == false).OrderBy(c => c.Name);
					
					
					if (xIEnumerable.Count()==0)
					{throw new NullReferenceException();}
					return new ObservableCollection<FileObject>(xIEnumerable);
			
				}
				catch (NullReferenceException ex)
				{return new ObservableCollection<FileObject>();}
			}
			
		}
		
		/// <summary>
		/// Any failure here, including the LicenseException, is caught and dropped, so a refused or
		/// invalid entry leaves the list unchanged and raises no event.
		/// </summary>
		public void Add(FileObject _NewObject)
		{
			FileSystemListEventArgs xEArgs;
			
			try
			{
				IsLicenced = this.InternalLicenseValidation.IsLicenseValid;
				// Once two entries exist, a third is refused unless the license check just read
				// reports a valid license.
				if (List.Count == 2) //allow only two files for the unlicensed user
				{
					if (!IsLicenced )
					{throw new LicenseException();}
				}
				
				if(!(_NewObject.Path == null) &&
				   !(_NewObject == null) &&
				   (List.IndexOf(_NewObject) <= 0))
				{
					// The string indexer rejects duplicates by FileName, so an entry is added only
					// when no existing entry matches its name.
					if (this[_NewObject.FileName] == null)
					{
						List.Add(_NewObject);
						
						// The added event is raised only when the entry was added.
						if(!(OnFileSystemObjectAdded==null))
						{
							xEArgs = new FileSystemListEventArgs();
							xEArgs.DataObject = _NewObject;
							this.OnFileSystemObjectAdded(_NewObject, xEArgs);
						}
					}
				}
			} 
			catch (Exception ex) 
			{}

		}
		
		public Int32 Count
		{
			get{return List.Count;}
		}
		
		public FileObject this[int Index]
		{
			get {return (FileObject)List[Index];}
			// The setter is empty, so assigning through this indexer has no effect.
			set {}
		}
		
		public FileObject this[string sNameIndex]
		{  
			get 
			{ 	int iIndex;
				FileObject xFile;
				
				iIndex = 0;
				while (iIndex < List.Count)
				{
					xFile = (FileObject)(List[iIndex]);
					// An entry with an empty FileName matches any name, so the first such entry
					// ahead of the real match is returned instead.
					if (sNameIndex == xFile.FileName  || xFile.FileName=="")
					{return xFile;}
					iIndex++;
				}
				return null;
			}
		}
		
		public Int32 IndexOf(string sNameIndex)
		{
			Int32 iIndex, iFoundIndex;
			FileObject oFile;
			
			iFoundIndex = -1;
			iIndex = 0;
			while (iIndex < List.Count)
			{
				oFile = (FileObject)(List[iIndex]);
				// Uses the same rule as the string indexer, so both give the same first match for
				// a name.
				if (sNameIndex == oFile.FileName || oFile.FileName=="")
				{
					iFoundIndex = iIndex;
					break;
				}
				iIndex++;
			}
			
			return iFoundIndex;
		}
		
		public void Remove(FileObject sRemoveFile)
		{
			FileObject xFile;
			int iIndex; 
			FileObject oFile;
			
			try
			{
			   // If no entry has a matching FileName, this fresh FileObject is what gets passed to
			   // List.Remove; any exception is written to the console.
			   xFile = new FileObject();
			
				for (iIndex=0;iIndex<this.Count;iIndex++)
				{	
					oFile = this[iIndex];
					if (oFile.FileName == sRemoveFile.FileName)
					{
						xFile = oFile;
						break;
					}
				}
			
			List.Remove(xFile); // removes only first appearance
				
			}
			catch (Exception ex)
			{Console.WriteLine(ex.Message);}
		}
		
		public void Sort()
		{
			IComparer xCompareFile = new NameComparer();
			base.InnerList.Sort(xCompareFile);
		}
		
		public void Save(String sFileName)
		{
			Configuration.Serialization.XMLSerializer.Save(this,sFileName);
		}
		
		public void Load(String sFileName)
		{
			FileCollection  xFiles;
			
			FileSystemListEventArgs xEArgs;
			
			
			// The whole list is replaced by the file's contents, and only the loaded event is
			// raised, not the added event for each entry.
			xFiles = (FileCollection) Configuration.Serialization.XMLSerializer.Open(sFileName);
			
			this.List.Clear();
			foreach (FileObject xFile in xFiles) 
			{
					this.List.Add(xFile);
			}
			
			if (!(OnFileListLoaded == null))
			{
				xEArgs = new FileSystemListEventArgs();
				OnFileListLoaded(this, xEArgs);
			}
		}
		#region INotifyPropertyChanged
		public event PropertyChangedEventHandler PropertyChanged;
		#endregion
		
		public IEnumerator<FileObject> GetEnumerator()
		{
			for (int i= 0; i < this.Count(); i++)
			{
				yield return this[i];
			}
		}

		public void ClearFileList ()
		{
			FileObject xFile;
			Array 	   xArray;
			Int32 	   iIndex;
			
			try
			{
				
				// Copies the entries first so removals during the loop do not shift the items
				// still to be visited.
				xArray = this.ToArray();
				for (iIndex= 0; iIndex < xArray.Length; iIndex++)
				{
					xFile = (FileObject)xArray.GetValue(iIndex);
					// Only entries that have a non-null Path and are selected are kept; all others
					// are removed.
					if (xFile.Path !=null )
					{
						if (xFile.IsSelected)
					    {continue;}
					}
					Remove (xFile);
				}
				
			}
			catch{}
		}
		
		public void ReadDirectory(String sDirectory, String sFileType)
		{
			String[] xGetFiles;
			int iIndex;
			String sItem;
			FileObject xFileObject;
			
			
			
			if (System.IO.Directory.Exists(sDirectory))
			{
				xGetFiles = System.IO.Directory.GetFiles(sDirectory, sFileType, System.IO.SearchOption.TopDirectoryOnly);
				for(iIndex = 0; iIndex < xGetFiles.Length; iIndex++)
				{
					sItem = xGetFiles[iIndex];
					// Entries go straight into List, so neither the license check nor the added
					// event applies, and a name already present is skipped.
					if (sItem.StartsWith(sDirectory, StringComparison.CurrentCultureIgnoreCase))
					{
						xFileObject = new FileObject(sItem);
						xFileObject.IsSelected = false;
						if (IndexOf(xFileObject.FileName) < 0)
						{List.Add(xFileObject);}
					}
				}
			}
		}
		#endregion
		
		#region private classes
		/// <summary>
		/// Orders entries by Name with String.Compare, and Sort uses it to reorder the stored
		/// entries directly.
		/// </summary>
		private class NameComparer : IComparer
		{
	        public int Compare(Object x, Object y)
            {
            	FileObject xFile;
            	
            	FileObject lhs=(FileObject)x;
                xFile=(FileObject)y;
                return String.Compare(lhs.Name,xFile.Name);
            }
		}
		#endregion
	}
}
