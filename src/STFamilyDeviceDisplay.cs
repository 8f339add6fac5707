/*
 * Keeps a numbered table of display regions (containers, buttons, lines and empty slots) for an
 * attached device, saves and restores that table as a colon-separated text file, and sends regions
 * and display settings to the device as feature reports through STHID. List slot i holds region
 * number i+1, so region numbers are also list positions; AddRegion, DeleteRegion and the loader
 * keep that mapping, and empty slots hold plain STFamilyRegion objects of type None. Device calls
 * need ConnectToDevice first and an opened device, otherwise they return -8 (no device) or -10
 * (not opened). Brightness, contrast and the three saturations live in cached fields from which
 * every display settings report is built, so one setting is never sent without the other four.
 * Most methods return integer codes, with negative values for failure and the result of
 * SetFeatureReport passed through on success.
 */
namespace Obvodex.STFamily
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Security;
	
	public class STFamilyDeviceDisplay : ISTFamilyDeviceDisplay
	{
		/// <summary>
		/// The five settings fields cache what was last sent to or read from the device. They start
		/// at 0, so a setter called before any getter sends zeros for the other four settings.
		/// </summary>
		private int _brightness = 0;
		private int _contrast = 0;
		private STFamilyDevice _currentDevice = null;
		/// <summary>
		/// Written as the first line of a saved file and replaced by the first line of a loaded
		/// one.
		/// </summary>
		private string _displayName = "Current Display";
		/// <summary>
		/// Ordered region table whose index is the region number minus 1. A None entry keeps later
		/// regions at their numbers. LoadDisplayFromFile clears and refills this same list, while
		/// the Regions setter replaces it with a new list.
		/// </summary>
		private ArrayList _displayRegions = new ArrayList();
		private int _saturationB = 0;
		private int _saturationG = 0;
		private int _saturationR = 0;

		/// <summary>
		/// Starts with an empty table. Slots appear only through AddRegion, LoadDisplayFromFile or
		/// the Regions setter.
		/// </summary>
		public STFamilyDeviceDisplay()
		{}

		/// <summary>
		/// Used by nearly every method; only the Regions setter assigns a new list through it.
		/// </summary>
		private ArrayList DisplayRegions
		{
			get { return _displayRegions; }
			set { _displayRegions = value; }
		}

		/// <summary>
		/// Places a region by its RegionNumber and returns 0, or -1 when nothing was placed. A
		/// number naming an existing slot replaces that slot. A number below 1 takes the first None
		/// slot and is rewritten to that slot's number, returning -1 if no slot is free. A number
		/// past the end is appended and rewritten to Count + 1, so a region numbered 9 added to a
		/// 3-slot table becomes region 4. Nothing is sent to the device.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int AddRegion(STFamilyRegion regionToAdd)
		{
			int returnValue = -1;

			if (regionToAdd.RegionNumber > 0 && regionToAdd.RegionNumber <= this.DisplayRegions.Count)
			{
				// When the slot being replaced holds a container, the loop looks for buttons and
				// lines attached to it before the new region takes the slot. A container with
				// nothing attached is simply overwritten.
				if (((STFamilyRegion)this.DisplayRegions[regionToAdd.RegionNumber - 1]).RegionType == STFamilyDeviceDisplay.RegionType.Container)
				{
					for (int regionCounter = 0; regionCounter < this.DisplayRegions.Count; regionCounter++)
					{
						if (((STFamilyRegion)this.DisplayRegions[regionCounter]).RegionType == STFamilyDeviceDisplay.RegionType.Button)
						{
							if (((STFamilyButtonRegion)this.DisplayRegions[regionCounter]).ContainerNumber == ((STFamilyRegion)this.DisplayRegions[regionToAdd.RegionNumber - 1]).RegionNumber)
							{
								// The argument is the child's ContainerNumber, which equals the
								// container's own number, so DeleteRegion empties the container
								// slot and every button and line naming it, not just this child.
								this.DeleteRegion(((STFamilyButtonRegion)this.DisplayRegions[regionCounter]).ContainerNumber);
							}
						}
						else
						{
							if (((STFamilyRegion)this.DisplayRegions[regionCounter]).RegionType == STFamilyDeviceDisplay.RegionType.Line)
							{
								if (((STFamilyLineRegion)this.DisplayRegions[regionCounter]).ContainerNumber == ((STFamilyRegion)this.DisplayRegions[regionToAdd.RegionNumber - 1]).RegionNumber)
								{
									this.DeleteRegion(((STFamilyLineRegion)this.DisplayRegions[regionCounter]).ContainerNumber);
								}
							}
						}
					}
					this.DisplayRegions[regionToAdd.RegionNumber - 1] = regionToAdd;
				}
				else
				{
					// A slot that is not a container, None included, is overwritten without
					// touching any other slot.
					this.DisplayRegions[regionToAdd.RegionNumber - 1] = regionToAdd;
				}
				returnValue = 0;
			}
			else
			{
				// A number below 1 means "any free slot". A number above Count falls through to
				// the append branch.
				if (regionToAdd.RegionNumber < 1)
				{
					for (int regionCounter = 0; regionCounter < this.DisplayRegions.Count; regionCounter++)
					{
						if (((STFamilyRegion)this.DisplayRegions[regionCounter]).RegionType == STFamilyDeviceDisplay.RegionType.None)
						{
							regionToAdd.RegionNumber = regionCounter + 1;
							this.DisplayRegions[regionCounter] = regionToAdd;
							returnValue = 0;
							break;
						}
					}
				}
				else
				{
					// The requested number is ignored when it lies beyond the end, so the table
					// never has gaps.
					regionToAdd.RegionNumber = this.DisplayRegions.Count + 1;
					this.DisplayRegions.Add(regionToAdd);
					returnValue = 0;
				}
			}
			
			return returnValue;
		}
		
		/// <summary>
		/// Sends no dedicated clear report. After the same device checks it resends the update
		/// report for every region through UpdateAllRegions and returns that method's result.
		/// </summary>
		public int ClearDisplay()
		{
			int returnValue = -1;
	
			if (this.CurrentDevice != null)
			{
				if (this.CurrentDevice.IsDeviceOpened == true)
				{
					returnValue = this.UpdateAllRegions();
				}
				else 
				{
					returnValue = -10;
				}
			}
			else 
			{ 
				returnValue = -8;
			}
			
			return returnValue;
		}

		/// <summary>
		/// Assigned only by ConnectToDevice and DisconnectFromDevice. It is null when nothing is
		/// attached, and every device method tests that first.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public STFamilyDevice CurrentDevice
		{
			get { return _currentDevice; }
			internal set { _currentDevice = value; }
		}

		/// <summary>
		/// Replaces a region with an empty STFamilyRegion of type None instead of removing it, so
		/// the table keeps its length and other regions keep their numbers. The range check uses
		/// Regions.Length, which equals the list count; numbers outside it return -7. Deleting a
		/// container also empties every button and line whose ContainerNumber equals that number.
		/// For example, deleting container 2 with buttons 3 and 4 pointing at it leaves slots 2, 3
		/// and 4 as None. Emptied slots reach the device only through UploadRegion, which sends
		/// them with the delete report id.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int DeleteRegion(int regionNumber)
		{
			int returnValue = -1;

			if (regionNumber > 0 && regionNumber < this.Regions.Length + 1)
			{
				if (((STFamilyRegion)this.DisplayRegions[regionNumber - 1]).RegionType == STFamilyDeviceDisplay.RegionType.Container)
				{
					this.DisplayRegions[regionNumber - 1] = new STFamilyRegion();
					for (int regionCounter = 0; regionCounter < this.DisplayRegions.Count; regionCounter++)
					{
						if (((STFamilyRegion)this.DisplayRegions[regionCounter]).RegionType == STFamilyDeviceDisplay.RegionType.Button)
						{
							if (((STFamilyButtonRegion)this.DisplayRegions[regionCounter]).ContainerNumber == regionNumber)
							{
								this.DisplayRegions[regionCounter] = new STFamilyRegion();
							}
						}
						else
						{
							if (((STFamilyRegion)this.DisplayRegions[regionCounter]).RegionType == STFamilyDeviceDisplay.RegionType.Line)
							{
								if (((STFamilyLineRegion)this.DisplayRegions[regionCounter]).ContainerNumber == regionNumber)
								{
									this.DisplayRegions[regionCounter] = new STFamilyRegion();
								}
							}
						}
					}
					returnValue = 0;
				}
				else
				{
					this.DisplayRegions[regionNumber - 1] = new STFamilyRegion();
					returnValue = 0;
				}
			}
			else 
			{
				returnValue = -7;
			}
			
			return returnValue;
		}
			
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string DeviceDisplayName
		{
			get { return _displayName; }
			set { _displayName = value; }
		}

		/// <summary>
		/// Rebuilds the table from a file written by SaveDisplayToFile and returns 0, -5 when the
		/// file does not exist, or -1 on a read or parse failure. The first line gives the display
		/// name. After it, each region starts with a line holding its type name, followed by a
		/// fixed number of name:value lines that are read strictly by position. The text before
		/// each colon is never checked, so the field order here must match SaveDisplayToFile line
		/// for line.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int LoadDisplayFromFile(string filePathName)
		{
			int returnValue = -1;
		
			FileInfo settingsFile = new FileInfo(filePathName);
			if (settingsFile.Exists == true)
			{
				// ArrayList.Clone copies only the list, not the region objects in it. The
				// SystemException handler uses this snapshot.
				ArrayList previousRegions = (ArrayList)this._displayRegions.Clone();
				try
				{
					StreamReader settingsFileReadStream;
					string textLine = string.Empty;
					string[] parameterValue = new string[0];
					
					using (settingsFileReadStream = settingsFile.OpenText())
					{
						// The list is cleared before parsing starts. A parse failure part-way
						// puts the previous regions back.
						this._displayRegions.Clear();
						
						//Read DeviceName
						textLine = settingsFileReadStream.ReadLine();

						// Only the element after the first colon is used, so a name containing a
						// colon keeps just the text up to its second colon. An empty file or a
						// first line with no colon throws, and that exception lands in the
						// SystemException handler.
						parameterValue = textLine.Split(':');
						DeviceDisplayName = parameterValue[1];
					
						
						STFamilyContainerRegion containerToAddToList;
						STFamilyButtonRegion buttonToAddToList;
						STFamilyLineRegion lineToAddToList;
						// A line that matches no type name, such as a blank line, is skipped. If
						// the file ends inside a region block, ReadLine returns null and the
						// following Split throws, which ends in the SystemException handler.
						while((textLine = settingsFileReadStream.ReadLine()) != null)
						{
							// Type lines are compared with RegionType's ToString, while
							// SaveDisplayToFile writes the literal words, so the enum member names
							// and the saved words must stay equal. Regions are placed in file
							// order, and the RegionNumber read below does not choose the slot.
							if (textLine == STFamilyDeviceDisplay.RegionType.Container.ToString())
							{
								containerToAddToList = new STFamilyContainerRegion();

								textLine = settingsFileReadStream.ReadLine();
								parameterValue = textLine.Split(':');
								// A container block has 18 lines after its type line, a button
								// block 21 and a line block 18. In all three, colours are stored
								// in alpha, red, green, blue order.
								containerToAddToList.RegionNumber = int.Parse(parameterValue[1]);

								textLine = settingsFileReadStream.ReadLine();
								parameterValue = textLine.Split(':');
								// bool.Parse accepts the "True" and "False" written by ToString,
								// ignoring case.
								containerToAddToList.IsVisible = bool.Parse(parameterValue[1]);
								
								textLine = settingsFileReadStream.ReadLine();
								parameterValue = textLine.Split(':');
								containerToAddToList.IsDecode = bool.Parse(parameterValue[1]);
								
								textLine = settingsFileReadStream.ReadLine();
								parameterValue = textLine.Split(':');
								containerToAddToList.IsAcceptTouch = bool.Parse(parameterValue[1]);
								
								textLine = settingsFileReadStream.ReadLine();
								parameterValue = textLine.Split(':');
								containerToAddToList.Left = int.Parse(parameterValue[1]);
								
								textLine = settingsFileReadStream.ReadLine();
								parameterValue = textLine.Split(':');
								containerToAddToList.Right = int.Parse(parameterValue[1]);
								
								textLine = settingsFileReadStream.ReadLine();
								parameterValue = textLine.Split(':');
								containerToAddToList.Top = int.Parse(parameterValue[1]);
								
								textLine = settingsFileReadStream.ReadLine();
								parameterValue = textLine.Split(':');
								containerToAddToList.Bottom = int.Parse(parameterValue[1]);

								textLine = settingsFileReadStream.ReadLine();
								parameterValue = textLine.Split(':');
								// byte.Parse rejects values outside 0 to 255; for example "256"
								// throws OverflowException, which the SystemException handler
								// turns into a restore and -1.
								containerToAddToList.ForegroundColorAlpha = byte.Parse(parameterValue[1]);

								textLine = settingsFileReadStream.ReadLine();
								parameterValue = textLine.Split(':');
								containerToAddToList.ForegroundColorRed = byte.Parse(parameterValue[1]);
								
								textLine = settingsFileReadStream.ReadLine();
								parameterValue = textLine.Split(':');
								containerToAddToList.ForegroundColorGreen = byte.Parse(parameterValue[1]);
								
								textLine = settingsFileReadStream.ReadLine();
								parameterValue = textLine.Split(':');
								containerToAddToList.ForegroundColorBlue = byte.Parse(parameterValue[1]);
								
								textLine = settingsFileReadStream.ReadLine();
								parameterValue = textLine.Split(':');
								containerToAddToList.BackgroundColorAlpha = byte.Parse(parameterValue[1]);
								
								textLine = settingsFileReadStream.ReadLine();
								parameterValue = textLine.Split(':');
								containerToAddToList.BackgroundColorRed = byte.Parse(parameterValue[1]);
								
								textLine = settingsFileReadStream.ReadLine();
								parameterValue = textLine.Split(':');
								containerToAddToList.BackgroundColorGreen = byte.Parse(parameterValue[1]);
								
								textLine = settingsFileReadStream.ReadLine();
								parameterValue = textLine.Split(':');
								containerToAddToList.BackgroundColorBlue = byte.Parse(parameterValue[1]);
								
								textLine = settingsFileReadStream.ReadLine();
								parameterValue = textLine.Split(':');
								containerToAddToList.HasFrame = bool.Parse(parameterValue[1]);
								
								textLine = settingsFileReadStream.ReadLine();
								parameterValue = textLine.Split(':');
								containerToAddToList.IsInkEnabled = bool.Parse(parameterValue[1]);

								this._displayRegions.Add(containerToAddToList);
							}
							else
							{
								if (textLine == STFamilyDeviceDisplay.RegionType.Button.ToString())
								{
									buttonToAddToList = new STFamilyButtonRegion();

									textLine = settingsFileReadStream.ReadLine();
									parameterValue = textLine.Split(':');
									buttonToAddToList.RegionNumber = int.Parse(parameterValue[1]);

									textLine = settingsFileReadStream.ReadLine();
									parameterValue = textLine.Split(':');
									buttonToAddToList.IsVisible = bool.Parse(parameterValue[1]);
									
									textLine = settingsFileReadStream.ReadLine();
									parameterValue = textLine.Split(':');
									buttonToAddToList.IsDecode = bool.Parse(parameterValue[1]);
									
									textLine = settingsFileReadStream.ReadLine();
									parameterValue = textLine.Split(':');
									buttonToAddToList.IsAcceptTouch = bool.Parse(parameterValue[1]);
									
									textLine = settingsFileReadStream.ReadLine();
									parameterValue = textLine.Split(':');
									buttonToAddToList.Left = int.Parse(parameterValue[1]);
									
									textLine = settingsFileReadStream.ReadLine();
									parameterValue = textLine.Split(':');
									buttonToAddToList.Right = int.Parse(parameterValue[1]);
									
									textLine = settingsFileReadStream.ReadLine();
									parameterValue = textLine.Split(':');
									buttonToAddToList.Top = int.Parse(parameterValue[1]);
									
									textLine = settingsFileReadStream.ReadLine();
									parameterValue = textLine.Split(':');
									buttonToAddToList.Bottom = int.Parse(parameterValue[1]);

									textLine = settingsFileReadStream.ReadLine();
									parameterValue = textLine.Split(':');
									buttonToAddToList.ForegroundColorAlpha = byte.Parse(parameterValue[1]);

									textLine = settingsFileReadStream.ReadLine();
									parameterValue = textLine.Split(':');
									buttonToAddToList.ForegroundColorRed = byte.Parse(parameterValue[1]);
									
									textLine = settingsFileReadStream.ReadLine();
									parameterValue = textLine.Split(':');
									buttonToAddToList.ForegroundColorGreen = byte.Parse(parameterValue[1]);
									
									textLine = settingsFileReadStream.ReadLine();
									parameterValue = textLine.Split(':');
									buttonToAddToList.ForegroundColorBlue = byte.Parse(parameterValue[1]);
									
									textLine = settingsFileReadStream.ReadLine();
									parameterValue = textLine.Split(':');
									buttonToAddToList.BackgroundColorAlpha = byte.Parse(parameterValue[1]);
									
									textLine = settingsFileReadStream.ReadLine();
									parameterValue = textLine.Split(':');
									buttonToAddToList.BackgroundColorRed = byte.Parse(parameterValue[1]);
									
									textLine = settingsFileReadStream.ReadLine();
									parameterValue = textLine.Split(':');
									buttonToAddToList.BackgroundColorGreen = byte.Parse(parameterValue[1]);
									
									textLine = settingsFileReadStream.ReadLine();
									parameterValue = textLine.Split(':');
									buttonToAddToList.BackgroundColorBlue = byte.Parse(parameterValue[1]);
									
									textLine = settingsFileReadStream.ReadLine();
									parameterValue = textLine.Split(':');
									buttonToAddToList.IsHighlightOnSelect = bool.Parse(parameterValue[1]);
									
									textLine = settingsFileReadStream.ReadLine();
									parameterValue = textLine.Split(':');
									buttonToAddToList.IsClearContainerOnSelect = bool.Parse(parameterValue[1]);

									textLine = settingsFileReadStream.ReadLine();
									parameterValue = textLine.Split(':');
									buttonToAddToList.IsEnabled= bool.Parse(parameterValue[1]);
									
									textLine = settingsFileReadStream.ReadLine();
									parameterValue = textLine.Split(':');
									buttonToAddToList.ContainerNumber = int.Parse(parameterValue[1]);

									textLine = settingsFileReadStream.ReadLine();
									parameterValue = textLine.Split(':');
									// The caption is the text after the first colon only, so a
									// caption saved as "A:B" reloads as "A".
									buttonToAddToList.Caption = parameterValue[1];
									
									this._displayRegions.Add(buttonToAddToList);
								}
								else
								{
									if (textLine == STFamilyDeviceDisplay.RegionType.Line.ToString())
									{
										lineToAddToList = new STFamilyLineRegion();

										textLine = settingsFileReadStream.ReadLine();
										parameterValue = textLine.Split(':');
										lineToAddToList.RegionNumber = int.Parse(parameterValue[1]);

										textLine = settingsFileReadStream.ReadLine();
										parameterValue = textLine.Split(':');
										lineToAddToList.IsVisible = bool.Parse(parameterValue[1]);
										
										textLine = settingsFileReadStream.ReadLine();
										parameterValue = textLine.Split(':');
										lineToAddToList.IsDecode = bool.Parse(parameterValue[1]);
										
										textLine = settingsFileReadStream.ReadLine();
										parameterValue = textLine.Split(':');
										lineToAddToList.IsAcceptTouch = bool.Parse(parameterValue[1]);
										
										textLine = settingsFileReadStream.ReadLine();
										parameterValue = textLine.Split(':');
										lineToAddToList.Left = int.Parse(parameterValue[1]);
										
										textLine = settingsFileReadStream.ReadLine();
										parameterValue = textLine.Split(':');
										lineToAddToList.Right = int.Parse(parameterValue[1]);
										
										textLine = settingsFileReadStream.ReadLine();
										parameterValue = textLine.Split(':');
										lineToAddToList.Top = int.Parse(parameterValue[1]);
										
										textLine = settingsFileReadStream.ReadLine();
										parameterValue = textLine.Split(':');
										lineToAddToList.Bottom = int.Parse(parameterValue[1]);

										textLine = settingsFileReadStream.ReadLine();
										parameterValue = textLine.Split(':');
										lineToAddToList.ForegroundColorAlpha = byte.Parse(parameterValue[1]);

										textLine = settingsFileReadStream.ReadLine();
										parameterValue = textLine.Split(':');
										lineToAddToList.ForegroundColorRed = byte.Parse(parameterValue[1]);
										
										textLine = settingsFileReadStream.ReadLine();
										parameterValue = textLine.Split(':');
										lineToAddToList.ForegroundColorGreen = byte.Parse(parameterValue[1]);
										
										textLine = settingsFileReadStream.ReadLine();
										parameterValue = textLine.Split(':');
										lineToAddToList.ForegroundColorBlue = byte.Parse(parameterValue[1]);
										
										textLine = settingsFileReadStream.ReadLine();
										parameterValue = textLine.Split(':');
										lineToAddToList.BackgroundColorAlpha = byte.Parse(parameterValue[1]);
										
										textLine = settingsFileReadStream.ReadLine();
										parameterValue = textLine.Split(':');
										lineToAddToList.BackgroundColorRed = byte.Parse(parameterValue[1]);
										
										textLine = settingsFileReadStream.ReadLine();
										parameterValue = textLine.Split(':');
										lineToAddToList.BackgroundColorGreen = byte.Parse(parameterValue[1]);
										
										textLine = settingsFileReadStream.ReadLine();
										parameterValue = textLine.Split(':');
										lineToAddToList.BackgroundColorBlue = byte.Parse(parameterValue[1]);
										
										textLine = settingsFileReadStream.ReadLine();
										parameterValue = textLine.Split(':');
										lineToAddToList.ContainerNumber= int.Parse(parameterValue[1]);
										
										textLine = settingsFileReadStream.ReadLine();
										parameterValue = textLine.Split(':');
										lineToAddToList.LineWidthInPixels = int.Parse(parameterValue[1]);

										this._displayRegions.Add(lineToAddToList);
									}
									else
									{
										if (textLine == STFamilyDeviceDisplay.RegionType.None.ToString())
										{
											// A None type line has no field lines and adds an
											// empty slot, which keeps later regions at their saved
											// positions.
											this._displayRegions.Add(new STFamilyRegion());
										}
									}
								}
							}
						}					
					}

					//Ensure that we have the correct number of regions
					if (this.CurrentDevice != null && this.CurrentDevice.IsDeviceOpened == true && this.DisplayRegions.Count < this.CurrentDevice.NumberOfRegions)
					{
						// Padding happens only with an opened device, and never shortens the
						// table. For example, a file with 3 regions loaded for a device with 6
						// gets slots 4 to 6 as None. With no open device the table keeps the
						// file's length.
						for (int regionCounter = this.DisplayRegions.Count; regionCounter < this.CurrentDevice.NumberOfRegions; regionCounter++)
						{
							this._displayRegions.Add(new STFamilyRegion());
						}
					}

					//If this was all successful, set the return data
					returnValue = 0;
				}
				catch (FileNotFoundException)
				{
					// When OpenText raises one of these first four exceptions, it does so before
					// the list is cleared, so the table is unchanged and needs no restore.
					returnValue = -1;
				}
				catch (UnauthorizedAccessException)
				{
					returnValue = -1;
				}
				catch (DirectoryNotFoundException)
				{
					returnValue = -1;
				}
				catch (SecurityException)
				{
					returnValue = -1;
				}
				catch (SystemException)
				{
					// A truncated or malformed line fails to parse: the table is left as it was.
					this._displayRegions = previousRegions;
					returnValue = -1;
				}
			}
			else
			{
				// The file does not exist, so nothing is read and the table stays as it was.
				returnValue = -5;
			}

			return returnValue;
		}

		/// <summary>
		/// Uses the display settings report with 0x80 in the last byte, unlike the plain set (0x00)
		/// and the upload (0x01). It then reads the report back to refresh the cached values with
		/// whatever the device now holds.
		/// </summary>
		public int ResetDisplaySettingsDefaults()
		{
			int returnValue = -1;
			
			if (this.CurrentDevice != null)
			{
				if (this.CurrentDevice.IsDeviceOpened == true)
				{
					byte[] transmissionBuffer = new byte[(int)STHID.FeatureReportLength.GetSetDisplaySettings];
					
					transmissionBuffer[0] = (byte)STHID.FeatureReportID.GetSetDisplaySettings;
					// Bytes 1 to 5 carry the cached values cast to byte, so a cached 300 would be
					// sent as 44 (300 - 256).
					transmissionBuffer[1] = (byte)this._brightness;			
					transmissionBuffer[2] = (byte)this._contrast;	
					transmissionBuffer[3] = (byte)this._saturationR;	
					transmissionBuffer[4] = (byte)this._saturationG;	
					transmissionBuffer[5] = (byte)this._saturationB;	
					transmissionBuffer[6] = 0x80;

					returnValue = STHID.SetFeatureReport(transmissionBuffer, this.CurrentDevice);
					if (returnValue > -1)
					{
						// The read's result becomes the method's return value. The five cached
						// fields then take bytes 1 to 5 of the buffer as the read leaves it.
						returnValue = STHID.GetFeatureReport(ref transmissionBuffer, this.CurrentDevice);
						this._brightness = transmissionBuffer[1];
						this._contrast = transmissionBuffer[2];
						this._saturationR = transmissionBuffer[3];
						this._saturationG = transmissionBuffer[4];
						this._saturationB = transmissionBuffer[5];
					}
				}
				else
				{
					returnValue = -10;
				}
			}
			else
			{
				returnValue = -8;
			}
			
			return returnValue;
		}

		/// <summary>
		/// Writes the display name and then every region in table order, in the format
		/// LoadDisplayFromFile reads. Returns 0, -5 when the target directory does not exist, or -1
		/// on an IOException or ObjectDisposedException; other exceptions, such as
		/// UnauthorizedAccessException, reach the caller. A relative path is resolved against the
		/// current directory before the directory check. Numbers and booleans are written with
		/// ToString.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int SaveDisplayToFile(string filePathName)
		{
			int returnValue = -1;

			//Determine if the directory exists, since we can only write to a directory that we know exists.
			DirectoryInfo directoryToTest = new DirectoryInfo(Path.GetDirectoryName(Path.GetFullPath(filePathName)));
			   
			if (directoryToTest.Exists == true)
			{
				try
				{
					StreamWriter settingsFileWriterStream;
					
					//Create the file, overwriting it if it exists.
					using (settingsFileWriterStream = File.CreateText(filePathName))
					{
						settingsFileWriterStream.WriteLine("DeviceDisplayName:" + this.DeviceDisplayName);

						// Each type writes its fields in exactly the order the loader reads them.
						// A new field must be added to both methods at the same position, or every
						// later region in the file is misread.
						for (int regionCounter = 0; regionCounter < this.DisplayRegions.Count; regionCounter++)
						{
							if (((STFamilyRegion)this.DisplayRegions[regionCounter]).RegionType == STFamilyDeviceDisplay.RegionType.Container)
							{
								STFamilyContainerRegion containerToWrite = (STFamilyContainerRegion)(this.DisplayRegions[regionCounter]);
								settingsFileWriterStream.WriteLine("Container");
								settingsFileWriterStream.WriteLine("RegionNumber:" + containerToWrite.RegionNumber);
								settingsFileWriterStream.WriteLine("IsVisible:" + containerToWrite.IsVisible);
								settingsFileWriterStream.WriteLine("IsDecode:" + containerToWrite.IsDecode);
								settingsFileWriterStream.WriteLine("IsAcceptTouch:" + containerToWrite.IsAcceptTouch);
								settingsFileWriterStream.WriteLine("Left:" + containerToWrite.Left);
								settingsFileWriterStream.WriteLine("Right:" + containerToWrite.Right);
								settingsFileWriterStream.WriteLine("Top:" + containerToWrite.Top);
								settingsFileWriterStream.WriteLine("Bottom:" + containerToWrite.Bottom);
								settingsFileWriterStream.WriteLine("ForegroundColorAlpha:" + containerToWrite.ForegroundColorAlpha);
								settingsFileWriterStream.WriteLine("ForegroundColorRed:" + containerToWrite.ForegroundColorRed);
								settingsFileWriterStream.WriteLine("ForegroundColorGreen:" + containerToWrite.ForegroundColorGreen);
								settingsFileWriterStream.WriteLine("ForegroundColorBlue:" + containerToWrite.ForegroundColorBlue);
								settingsFileWriterStream.WriteLine("BackgroundColorAlpha:" + containerToWrite.BackgroundColorAlpha);
								settingsFileWriterStream.WriteLine("BackgroundColorRed:" + containerToWrite.BackgroundColorRed);
								settingsFileWriterStream.WriteLine("BackgroundColorGreen:" + containerToWrite.BackgroundColorGreen);
								settingsFileWriterStream.WriteLine("BackgroundColorBlue:" + containerToWrite.BackgroundColorBlue);
								settingsFileWriterStream.WriteLine("HasFrame:" + containerToWrite.HasFrame);
								settingsFileWriterStream.WriteLine("IsInkEnabled:" + containerToWrite.IsInkEnabled);
							}
							else
							{
								if (((STFamilyRegion)this.DisplayRegions[regionCounter]).RegionType == STFamilyDeviceDisplay.RegionType.Button)
								{
									STFamilyButtonRegion buttonToWrite = (STFamilyButtonRegion)(this.DisplayRegions[regionCounter]);
									settingsFileWriterStream.WriteLine("Button");
									settingsFileWriterStream.WriteLine("RegionNumber:" + buttonToWrite.RegionNumber);
									settingsFileWriterStream.WriteLine("IsVisible:" + buttonToWrite.IsVisible);
									settingsFileWriterStream.WriteLine("IsDecode:" + buttonToWrite.IsDecode);
									settingsFileWriterStream.WriteLine("IsAcceptTouch:" + buttonToWrite.IsAcceptTouch);
									settingsFileWriterStream.WriteLine("Left:" + buttonToWrite.Left);
									settingsFileWriterStream.WriteLine("Right:" + buttonToWrite.Right);
									settingsFileWriterStream.WriteLine("Top:" + buttonToWrite.Top);
									settingsFileWriterStream.WriteLine("Bottom:" + buttonToWrite.Bottom);
									settingsFileWriterStream.WriteLine("ForegroundColorAlpha:" + buttonToWrite.ForegroundColorAlpha);
									settingsFileWriterStream.WriteLine("ForegroundColorRed:" + buttonToWrite.ForegroundColorRed);
									settingsFileWriterStream.WriteLine("ForegroundColorGreen:" + buttonToWrite.ForegroundColorGreen);
									settingsFileWriterStream.WriteLine("ForegroundColorBlue:" + buttonToWrite.ForegroundColorBlue);
									settingsFileWriterStream.WriteLine("BackgroundColorAlpha:" + buttonToWrite.BackgroundColorAlpha);
									settingsFileWriterStream.WriteLine("BackgroundColorRed:" + buttonToWrite.BackgroundColorRed);
									settingsFileWriterStream.WriteLine("BackgroundColorGreen:" + buttonToWrite.BackgroundColorGreen);
									settingsFileWriterStream.WriteLine("BackgroundColorBlue:" + buttonToWrite.BackgroundColorBlue);
									settingsFileWriterStream.WriteLine("IsHighlightOnSelect:" + buttonToWrite.IsHighlightOnSelect);
									settingsFileWriterStream.WriteLine("IsClearContainerOnSelect:" + buttonToWrite.IsClearContainerOnSelect);
									settingsFileWriterStream.WriteLine("IsEnabled:" + buttonToWrite.IsEnabled);
									settingsFileWriterStream.WriteLine("ContainerNumber:" + buttonToWrite.ContainerNumber);
									settingsFileWriterStream.WriteLine("Caption:" + buttonToWrite.Caption);
								}
								else
								{
									if (((STFamilyRegion)this.DisplayRegions[regionCounter]).RegionType == STFamilyDeviceDisplay.RegionType.Line)
									{
										STFamilyLineRegion lineToWrite = (STFamilyLineRegion)(this.DisplayRegions[regionCounter]);
										settingsFileWriterStream.WriteLine("Line");
										settingsFileWriterStream.WriteLine("RegionNumber:" + lineToWrite.RegionNumber);
										settingsFileWriterStream.WriteLine("IsVisible:" + lineToWrite.IsVisible);
										settingsFileWriterStream.WriteLine("IsDecode:" + lineToWrite.IsDecode);
										settingsFileWriterStream.WriteLine("IsAcceptTouch:" + lineToWrite.IsAcceptTouch);
										settingsFileWriterStream.WriteLine("Left:" + lineToWrite.Left);
										settingsFileWriterStream.WriteLine("Right:" + lineToWrite.Right);
										settingsFileWriterStream.WriteLine("Top:" + lineToWrite.Top);
										settingsFileWriterStream.WriteLine("Bottom:" + lineToWrite.Bottom);
										settingsFileWriterStream.WriteLine("ForegroundColorAlpha:" + lineToWrite.ForegroundColorAlpha);
										settingsFileWriterStream.WriteLine("ForegroundColorRed:" + lineToWrite.ForegroundColorRed);
										settingsFileWriterStream.WriteLine("ForegroundColorGreen:" + lineToWrite.ForegroundColorGreen);
										settingsFileWriterStream.WriteLine("ForegroundColorBlue:" + lineToWrite.ForegroundColorBlue);
										settingsFileWriterStream.WriteLine("BackgroundColorAlpha:" + lineToWrite.BackgroundColorAlpha);
										settingsFileWriterStream.WriteLine("BackgroundColorRed:" + lineToWrite.BackgroundColorRed);
										settingsFileWriterStream.WriteLine("BackgroundColorGreen:" + lineToWrite.BackgroundColorGreen);
										settingsFileWriterStream.WriteLine("BackgroundColorBlue:" + lineToWrite.BackgroundColorBlue);
										settingsFileWriterStream.WriteLine("ContainerNumber:" + lineToWrite.ContainerNumber);
										settingsFileWriterStream.WriteLine("LineWidthInPixels:" + lineToWrite.LineWidthInPixels);
									}
									else
									{
										if (((STFamilyRegion)this.DisplayRegions[regionCounter]).RegionType == STFamilyDeviceDisplay.RegionType.None)
										{
											// None slots are written as a bare type line so that a
											// reload keeps positions. A region whose type is none
											// of the four writes nothing.
											settingsFileWriterStream.WriteLine("None");
										}
									}
								}
							}
						}
					}
					
					//If we get here, then no exception was thrown and we were able to completely save the file
					returnValue = 0;
				}
				catch (ObjectDisposedException)
				{
					returnValue = -1;
				}
				catch (IOException)
				{
					returnValue = -1;
				}
			}
			else
			{
				returnValue = -5;
			}

			return returnValue;
		}

		/// <summary>
		/// Calls UpdateRegion for region numbers 1 to NumberOfRegions in turn and carries on after
		/// a failure, so every slot is still sent. For example, results 0, -7, 0 give -7. A device
		/// reporting zero regions leaves the initial -1.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int UpdateAllRegions()
		{
			int returnValue = -1;

			if (this.CurrentDevice != null)
			{
				if (this.CurrentDevice.IsDeviceOpened == true)
				{
					// The loop follows the device's region count, not the list length; a slot the
					// table lacks answers -7. The first failure is kept as the result.
					for (int regionCounter = 0; regionCounter < this.CurrentDevice.NumberOfRegions; regionCounter++)
					{
						int regionResult = this.UpdateRegion(regionCounter+1);
						returnValue = (regionCounter == 0 || returnValue >= 0) ? regionResult : returnValue;
					}
				}
				else
				{
					returnValue = -10;
				}
			}
			else
			{
				returnValue = -8;
			}
			
			return returnValue;
		}

		/// <summary>
		/// Sends the SetDisplayContent report with the chosen DisplayContent value in byte 1 and
		/// returns SetFeatureReport's result. The region table is not involved.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int UpdateDisplayContent(STFamilyDeviceDisplay.DisplayContent contentType)
		{
			int returnValue = -1;

			if (this.CurrentDevice != null)
			{
				if (this.CurrentDevice.IsDeviceOpened == true)
				{
					byte[] transmissionBuffer = new byte[(int)STHID.FeatureReportLength.SetDisplayContent];

					transmissionBuffer[0] = (byte)STHID.FeatureReportID.SetDisplayContent;
					transmissionBuffer[1] = (byte)contentType;
					
					returnValue = STHID.SetFeatureReport(transmissionBuffer, this.CurrentDevice);
				}
				else
				{
					returnValue = -10;
				}
			}
			else
			{
				returnValue = -8;
			}
			
			return returnValue;
		}

		/// <summary>
		/// Sends the short SetUpdateRegion report for one region, carrying its state and foreground
		/// colour but not its position or other data, which only UploadRegion sends. Byte 2 is a
		/// bit set: bit 0 when visible, and bit 1 always for a container or line but for a button
		/// only when enabled. A visible disabled button gives 1, and a visible container gives 3. A
		/// None slot sends only the visible bit, with zero colour bytes.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int UpdateRegion(int regionNumber)
		{
			int returnValue = -1;

			if (this.CurrentDevice != null)
			{
				if (this.CurrentDevice.IsDeviceOpened == true)
				{
					// Both limits apply. A table longer than the device's count cannot send its
					// extra slots, and a device count above the table length returns -7 for the
					// missing slots.
					if (regionNumber > 0 && regionNumber < this.CurrentDevice.NumberOfRegions + 1 && regionNumber <= this.DisplayRegions.Count)
					{
						byte[] transmissionBuffer = new byte[(int)STHID.FeatureReportLength.SetUpdateRegion];
						int stateControlCounter = 0;

						transmissionBuffer[0] = (byte)STHID.FeatureReportID.SetUpdateRegion;
						transmissionBuffer[1] = (byte)regionNumber;
					
						//State Control Byte
						if (((STFamilyRegion)this.DisplayRegions[regionNumber-1]).IsVisible == true)
						{
							stateControlCounter += 1;
						}

						if (((STFamilyRegion)this.DisplayRegions[regionNumber-1]).RegionType == STFamilyDeviceDisplay.RegionType.Container)
						{
							STFamilyContainerRegion displayedRegion = (STFamilyContainerRegion)(this.DisplayRegions[regionNumber-1]);
							// Colours go out in blue, green, red, alpha order in bytes 4 to 7, the
							// reverse of the order used in the saved file.
							transmissionBuffer[4] = displayedRegion.ForegroundColorBlue;
							transmissionBuffer[5] = displayedRegion.ForegroundColorGreen;
							transmissionBuffer[6] = displayedRegion.ForegroundColorRed;
							transmissionBuffer[7] = displayedRegion.ForegroundColorAlpha;
							stateControlCounter += 2;
						}
						else
						{
							if (((STFamilyRegion)this.DisplayRegions[regionNumber-1]).RegionType == STFamilyDeviceDisplay.RegionType.Button)
							{
								STFamilyButtonRegion displayedRegion = (STFamilyButtonRegion)(this.DisplayRegions[regionNumber-1]);
								if (displayedRegion.IsEnabled == true)
								{
									stateControlCounter += 2;
								}
			
								//Foreground Color Information
								transmissionBuffer[4] = displayedRegion.ForegroundColorBlue;
								transmissionBuffer[5] = displayedRegion.ForegroundColorGreen;
								transmissionBuffer[6] = displayedRegion.ForegroundColorRed;
								transmissionBuffer[7] = displayedRegion.ForegroundColorAlpha;
							}
							else
							{
								if (((STFamilyRegion)this.DisplayRegions[regionNumber-1]).RegionType == STFamilyDeviceDisplay.RegionType.Line)
								{
									STFamilyLineRegion displayedRegion = (STFamilyLineRegion)(this.DisplayRegions[regionNumber-1]);
									
									//Foreground Color Information
									transmissionBuffer[4] = displayedRegion.ForegroundColorBlue;
									transmissionBuffer[5] = displayedRegion.ForegroundColorGreen;
									transmissionBuffer[6] = displayedRegion.ForegroundColorRed;
									transmissionBuffer[7] = displayedRegion.ForegroundColorAlpha;
									stateControlCounter += 2;
								}
							}
						}

						transmissionBuffer[2] = (byte)stateControlCounter;
						transmissionBuffer[3] = 0x00;					//Reserved byte

						transmissionBuffer[8] = 0x00;
						transmissionBuffer[9] = 0x00;
						transmissionBuffer[10] = 0x00;
						transmissionBuffer[11] = 0x00;


						returnValue = STHID.SetFeatureReport(transmissionBuffer, this.CurrentDevice);
					}
					else
					{
						returnValue = -7;
					}
				}
				else
				{
					returnValue = -10;
				}
			}
			else
			{
				returnValue = -8;
			}

			return returnValue;
		}

		/// <summary>
		/// Uses the same loop and first-failure rule as UpdateAllRegions, but sends the full region
		/// information report for each slot through UploadRegion. Returns -1 if the device reports
		/// zero regions.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int UploadAllRegions()
		{
			int returnValue = -1;

			if (this.CurrentDevice != null)
			{
				if (this.CurrentDevice.IsDeviceOpened == true)
				{
					//Iterate through all of the regions, sending the data for each one.
					for (int regionCounter = 0; regionCounter < this.CurrentDevice.NumberOfRegions; regionCounter++)
					{
						//Send region data, keeping the first failure as the result.
						int regionResult = this.UploadRegion(regionCounter + 1);
						returnValue = (regionCounter == 0 || returnValue >= 0) ? regionResult : returnValue;
					}
				}
				else
				{
					returnValue = -10;
				}
			}
			else
			{
				returnValue = -8;
			}
			
			return returnValue;
		}

		/// <summary>
		/// Sends all five cached settings in one report with 0x01 in byte 6 and returns
		/// SetFeatureReport's result; the cache is not read back. Cached values outside a byte wrap
		/// in the cast, so a cached -1 goes out as 255.
		/// </summary>
		public int UploadDisplaySettings()
		{
			int returnValue = -1;

			if (this.CurrentDevice != null)
			{
				if (this.CurrentDevice.IsDeviceOpened == true)
				{
					byte[] transmissionBuffer = new byte[(int)STHID.FeatureReportLength.GetSetDisplaySettings];
					
					transmissionBuffer[0] = (byte)STHID.FeatureReportID.GetSetDisplaySettings;
					transmissionBuffer[1] = (byte)this._brightness;			
					transmissionBuffer[2] = (byte)this._contrast;	
					transmissionBuffer[3] = (byte)this._saturationR;	
					transmissionBuffer[4] = (byte)this._saturationG;	
					transmissionBuffer[5] = (byte)this._saturationB;	
					transmissionBuffer[6] = 0x01;

					returnValue = STHID.SetFeatureReport(transmissionBuffer, this.CurrentDevice);
				}
				else
				{
					returnValue = -10;
				}
			}
			else
			{
				returnValue = -8;
			}
			
			return returnValue;
		}

		/// <summary>
		/// Builds the full SetRegionInformation report for one region: number in byte 1, type in
		/// byte 2, state in byte 3, position in bytes 9 to 16, colours in bytes 17 to 24, and
		/// type-specific data from byte 25. The range rule and the -7, -8 and -10 codes match
		/// UpdateRegion.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int UploadRegion(int regionNumber)
		{
			int returnValue = -1;

			if (this.CurrentDevice != null)
			{
				if (this.CurrentDevice.IsDeviceOpened == true)
				{
					if (regionNumber > 0 && regionNumber < this.CurrentDevice.NumberOfRegions + 1 && regionNumber <= this.DisplayRegions.Count)
					{
						int stateControlCounter = -1;
						byte[] conversionBytes = new byte[0];
						byte[] transmissionBuffer = new byte[(int)STHID.FeatureReportLength.SetRegionInformation];

						transmissionBuffer[0] = (byte)STHID.FeatureReportID.SetRegionInformation;
						transmissionBuffer[1] = (byte)regionNumber;
						
						//State Control Byte, Region Type Determination
						//Region Type bits start out at 0 for valid to avoid conflict
						stateControlCounter = 0;

						//State Control Byte, Positional Variable
						stateControlCounter += 8;

						//Set the Visible bit
						if (((STFamilyRegion)this.DisplayRegions[regionNumber-1]).IsVisible == true)
						{
							stateControlCounter += 4;
						}

						//Set the Decode bit
						if (((STFamilyRegion)this.DisplayRegions[regionNumber-1]).IsDecode == true)					
						{
							stateControlCounter += 2;
						}

						//Set AcceptTouch bit
						if (((STFamilyRegion)this.DisplayRegions[regionNumber-1]).IsAcceptTouch == true)
						{
							stateControlCounter += 1;
						}

						// Byte 3 always has bit 3 set, plus bit 2 for visible, bit 1 for decode
						// and bit 0 for touch. A visible region that accepts touch but does not
						// decode gives 8 + 4 + 1 = 13.
						transmissionBuffer[3] = (byte)stateControlCounter;
						transmissionBuffer[4] = 0x00;
						transmissionBuffer[5] = 0x00;
						transmissionBuffer[6] = 0x00;
						transmissionBuffer[7] = 0x00;
						transmissionBuffer[8] = 0x00;

						//Position Variables						
						//Left
						conversionBytes = BitConverter.GetBytes(((STFamilyRegion)this.DisplayRegions[regionNumber-1]).Left);
						// Only the two lowest bytes of each coordinate are sent, in BitConverter's
						// byte order, which is low byte first on little-endian machines: Left =
						// 300 gives 0x2C then 0x01. Values above 65535 lose their upper bytes, and
						// -1 becomes 0xFF 0xFF.
						transmissionBuffer[9]  = conversionBytes[0]; 
								transmissionBuffer[10] = conversionBytes[1];
						
						//Right
						conversionBytes = BitConverter.GetBytes(((STFamilyRegion)this.DisplayRegions[regionNumber-1]).Right);
						transmissionBuffer[11] = conversionBytes[0]; 
						transmissionBuffer[12] = conversionBytes[1];
						
						//Top
						conversionBytes = BitConverter.GetBytes(((STFamilyRegion)this.DisplayRegions[regionNumber-1]).Top);
						transmissionBuffer[13] = conversionBytes[0]; 
						transmissionBuffer[14] = conversionBytes[1];
						
						//Bottom
						conversionBytes = BitConverter.GetBytes(((STFamilyRegion)this.DisplayRegions[regionNumber-1]).Bottom);
						transmissionBuffer[15] = conversionBytes[0]; 
						transmissionBuffer[16] = conversionBytes[1];
					
						//Specific region data follows

						if (((STFamilyRegion)this.DisplayRegions[regionNumber-1]).RegionType == STFamilyDeviceDisplay.RegionType.Container)
						{
							// The type byte is the RegionType value: 0 for a container, 1 for a
							// button and 2 for a line.
							STFamilyContainerRegion displayedRegion = (STFamilyContainerRegion)(this.DisplayRegions[regionNumber-1]);
							
							//Region Type Determination
							transmissionBuffer[2] = (byte)RegionType.Container;
				
							//Foreground Color Information
							transmissionBuffer[17] = displayedRegion.ForegroundColorBlue;
							transmissionBuffer[18] = displayedRegion.ForegroundColorGreen;
							transmissionBuffer[19] = displayedRegion.ForegroundColorRed;
							transmissionBuffer[20] = displayedRegion.ForegroundColorAlpha;
			
							//Background Color Information
							transmissionBuffer[21] = displayedRegion.BackgroundColorBlue;
							transmissionBuffer[22] = displayedRegion.BackgroundColorGreen;
							transmissionBuffer[23] = displayedRegion.BackgroundColorRed;
							transmissionBuffer[24] = displayedRegion.BackgroundColorAlpha;

							//Container-specific Data
							stateControlCounter = 0;
							if (displayedRegion.HasFrame == true)
							{
								stateControlCounter++;
							}
							if (displayedRegion.IsInkEnabled == true)
							{
								stateControlCounter += 2;
							}
					
							// Byte 25 for a container has bit 0 for the frame and bit 1 for ink,
							// so a framed container with ink gives 3. Bytes 26 to 40 are zeroed.
							transmissionBuffer[25] = (byte)stateControlCounter;
							transmissionBuffer[26] = 0x00;
							transmissionBuffer[27] = 0x00;
							transmissionBuffer[28] = 0x00;
							transmissionBuffer[29] = 0x00;
							transmissionBuffer[30] = 0x00;
							transmissionBuffer[31] = 0x00;
							transmissionBuffer[32] = 0x00;
							transmissionBuffer[33] = 0x00;
							transmissionBuffer[34] = 0x00;
							transmissionBuffer[35] = 0x00;
							transmissionBuffer[36] = 0x00;
							transmissionBuffer[37] = 0x00;
							transmissionBuffer[38] = 0x00;
							transmissionBuffer[39] = 0x00;
							transmissionBuffer[40] = 0x00;

							returnValue = STHID.SetFeatureReport(transmissionBuffer, this.CurrentDevice);
						}
						else
						{
							if (((STFamilyRegion)this.DisplayRegions[regionNumber-1]).RegionType == STFamilyDeviceDisplay.RegionType.Button)
							{
								STFamilyButtonRegion displayedRegion = (STFamilyButtonRegion)(this.DisplayRegions[regionNumber-1]);
								// A null Caption makes ToCharArray throw NullReferenceException,
								// which this method does not catch.
								char[] convertedCaption = new char[0];

								transmissionBuffer[2] = (byte)RegionType.Button;

								//Foreground Color Information
								transmissionBuffer[17] = displayedRegion.ForegroundColorBlue;
								transmissionBuffer[18] = displayedRegion.ForegroundColorGreen;
								transmissionBuffer[19] = displayedRegion.ForegroundColorRed;
								transmissionBuffer[20] = displayedRegion.ForegroundColorAlpha;

								//Background Color Information
								transmissionBuffer[21] = displayedRegion.BackgroundColorBlue;
								transmissionBuffer[22] = displayedRegion.BackgroundColorGreen;
								transmissionBuffer[23] = displayedRegion.BackgroundColorRed;
								transmissionBuffer[24] = displayedRegion.BackgroundColorAlpha;

								//Specific Container-specific data
								transmissionBuffer[25] = (byte)displayedRegion.ContainerNumber;
								stateControlCounter = 0;

								if (displayedRegion.IsEnabled == true)
								{
									stateControlCounter++;
								}
								if (displayedRegion.IsHighlightOnSelect == true)
								{
									stateControlCounter += 2;
								}
								if (displayedRegion.IsClearContainerOnSelect == true)
								{
									stateControlCounter += 4;
								}

								//Specific Button-specific data
								transmissionBuffer[26] = (byte)stateControlCounter;
								transmissionBuffer[27] = 0x00;
								transmissionBuffer[28] = 0x00;

								//Convert the String to a Char Array
								convertedCaption = displayedRegion.Caption.ToCharArray();

								//If necessary, move the char array into the transmission buffer regardless of the CaptionLength value
								int arrayPointer = 0;

								// Copies exactly CaptionLength bytes starting at byte 29, cutting
								// longer captions and padding shorter ones with zeros. Each char
								// is cast to byte, keeping only its low 8 bits, so characters
								// above U+00FF do not arrive intact. After the loop, arrayPointer
								// equals CaptionLength and one more zero goes to byte 29 +
								// CaptionLength, so the report must be at least 30 + CaptionLength
								// bytes long. For example, "OK" with CaptionLength 4 fills bytes
								// 29 to 33 with 'O', 'K', 0, 0, 0.
								for (arrayPointer = 0; arrayPointer < this.CurrentDevice.CaptionLength; arrayPointer++)
								{
									if (arrayPointer < convertedCaption.Length)
									{	
										transmissionBuffer[29 + arrayPointer] = (byte)convertedCaption[arrayPointer];
									}
									else
									{
										transmissionBuffer[29 + arrayPointer] = 0x00;
									}
								}

								//Finish up the char array by wrapping it with NULLs
								transmissionBuffer[29 + arrayPointer] = 0x00;
				
								returnValue = STHID.SetFeatureReport(transmissionBuffer, this.CurrentDevice);
							}
							else
							{
								if (((STFamilyRegion)this.DisplayRegions[regionNumber-1]).RegionType == STFamilyDeviceDisplay.RegionType.Line)
								{
									STFamilyLineRegion displayedRegion = (STFamilyLineRegion)(this.DisplayRegions[regionNumber-1]);
			
									transmissionBuffer[2] = (byte)RegionType.Line;

									//Foreground Color Information
									transmissionBuffer[17] = displayedRegion.ForegroundColorBlue;
									transmissionBuffer[18] = displayedRegion.ForegroundColorGreen;
									transmissionBuffer[19] = displayedRegion.ForegroundColorRed;
									transmissionBuffer[20] = displayedRegion.ForegroundColorAlpha;

									//Background Color Information
									transmissionBuffer[21] = displayedRegion.BackgroundColorBlue;
									transmissionBuffer[22] = displayedRegion.BackgroundColorGreen;
									transmissionBuffer[23] = displayedRegion.BackgroundColorRed;
									transmissionBuffer[24] = displayedRegion.BackgroundColorAlpha;

									//Specific Container-specific data
									transmissionBuffer[25] = (byte)displayedRegion.ContainerNumber;
									// The line width is sent as one byte, so widths above 255 wrap
									// (256 goes out as 0).
									transmissionBuffer[26] = (byte)displayedRegion.LineWidthInPixels;
				
									//All extra valid bytes are set to zero because Lines do not use them.
									transmissionBuffer[27] = 0x00;
									transmissionBuffer[28] = 0x00;
									transmissionBuffer[29] = 0x00;
									transmissionBuffer[30] = 0x00;
									transmissionBuffer[31] = 0x00;
									transmissionBuffer[32] = 0x00;
									transmissionBuffer[33] = 0x00;
									transmissionBuffer[34] = 0x00;
									transmissionBuffer[35] = 0x00;
									transmissionBuffer[36] = 0x00;
									transmissionBuffer[37] = 0x00;
									transmissionBuffer[38] = 0x00;
									transmissionBuffer[39] = 0x00;
									transmissionBuffer[40] = 0x00;

									returnValue = STHID.SetFeatureReport(transmissionBuffer, this.CurrentDevice);
								}
								else
								{
									if (((STFamilyRegion)this.DisplayRegions[regionNumber-1]).RegionType == STFamilyDeviceDisplay.RegionType.None)
									{
										// An empty slot is sent with the SetDeleteRegion report
										// id. The rest of the buffer is still zero apart from the
										// state byte and the coordinates filled above.
										transmissionBuffer[0] = (byte)STHID.FeatureReportID.SetDeleteRegion;
										transmissionBuffer[1] = (byte)regionNumber;

										returnValue = STHID.SetFeatureReport(transmissionBuffer, this.CurrentDevice);
									}
									else
									{
										// A region whose RegionType is none of the four values
										// returns -1 and sends nothing.
										returnValue = -1;
									}
								}
							}
						}
					}
					else
					{
						returnValue = -7;
					}
				}
				else
				{
					returnValue = -10;
				}
			}
			else
			{
				returnValue = -8;
			}

			return returnValue;
		}

		/// <summary>
		/// The getter returns a new array with the table's entries in slot order, so replacing an
		/// element of the array leaves the table unchanged; every branch stores the entry as it
		/// stands. The internal setter replaces the list with a new one holding the given entries
		/// in order, with no numbering checks.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public STFamilyRegion[] Regions
		{
			get
			{
				STFamilyRegion[] returnArray = new STFamilyRegion[this.DisplayRegions.Count];
				
				for (int regionCounter = 0; regionCounter < this.DisplayRegions.Count; regionCounter++)
				{
					if (((STFamilyRegion)this.DisplayRegions[regionCounter]).RegionType == STFamilyDeviceDisplay.RegionType.Container)
					{
						returnArray[regionCounter] = (STFamilyContainerRegion)this.DisplayRegions[regionCounter];
					}
					else
					{
						if (((STFamilyRegion)this.DisplayRegions[regionCounter]).RegionType == STFamilyDeviceDisplay.RegionType.Button)
						{
							returnArray[regionCounter] = (STFamilyButtonRegion)this.DisplayRegions[regionCounter];
						}
						else
						{
							if (((STFamilyRegion)this.DisplayRegions[regionCounter]).RegionType == STFamilyDeviceDisplay.RegionType.Line)
							{
								returnArray[regionCounter] = (STFamilyLineRegion)this.DisplayRegions[regionCounter];
							}
							else
							{
								if (((STFamilyRegion)this.DisplayRegions[regionCounter]).RegionType == STFamilyDeviceDisplay.RegionType.None)
								{
									returnArray[regionCounter] = (STFamilyRegion)this.DisplayRegions[regionCounter];
								}
								else
								{
									returnArray[regionCounter] = (STFamilyRegion)this.DisplayRegions[regionCounter];
								}
							}
						}
					}
				}

				return returnArray;
			}
			internal set 
			{
				this.DisplayRegions = new ArrayList();
				for (int regionCounter = 0; regionCounter < value.Length; regionCounter++)
				{
					this.DisplayRegions.Add(value[regionCounter]);
				}
			}
		}
		
		/// <summary>
		/// Attaches the device, first detaching any device already attached. A null device returns
		/// -1 and leaves the current one in place. The region table and cached settings are kept
		/// across the switch.
		/// </summary>
		internal int ConnectToDevice(STFamilyDevice device)
		{
			int returnValue = -1;
			
			if (device != null)
			{
				if (this.CurrentDevice != null)
				{
					this.DisconnectFromDevice(this.CurrentDevice);
				}

				 this.CurrentDevice = device;
				 returnValue = 0;
			}
			else
			{
				returnValue = -1;
			}

			return returnValue;
		}

		/// <summary>
		/// The argument is only checked for null and never compared with CurrentDevice. Any
		/// non-null device detaches whatever is attached and returns 0; null returns -1 and changes
		/// nothing.
		/// </summary>
		internal int DisconnectFromDevice(STFamilyDevice device)
		{
			int returnValue = -1;
			
			if (device != null)
			{
				if (this.CurrentDevice != null)
				{
					this.CurrentDevice = null;
				}

				returnValue = 0;
			}
			else
			{
				returnValue = -1;
			}

			return returnValue;
		}

		/// <summary>
		/// The getter reads the display settings report whenever a device is attached, without
		/// checking IsDeviceOpened, and updates only the brightness cache from byte 1. If the read
		/// fails, it returns the cached value. The setter sends values 0 to 100 with 0x00 in byte 6
		/// and updates the cache only when SetFeatureReport succeeds. With no device, it just
		/// stores the value. Values outside 0 to 100 are stored without being sent, and later
		/// reports send them cast to byte.
		/// </summary>
		public int Brightness
		{
			get
			{
				if (this.CurrentDevice != null)
				{
					byte[] transmissionBuffer = new byte[(int)STHID.FeatureReportLength.GetSetDisplaySettings];
					
					transmissionBuffer[0] = (byte)STHID.FeatureReportID.GetSetDisplaySettings;

					int returnValue = STHID.GetFeatureReport(ref transmissionBuffer, this.CurrentDevice);
					if (returnValue > -1)
					{
						this._brightness = transmissionBuffer[1];
					}
				}

				return this._brightness;
			}
			set
			{
				if (value > -1 && value <= 100)
				{
					if (this.CurrentDevice != null)
					{
						byte[] transmissionBuffer = new byte[(int)STHID.FeatureReportLength.GetSetDisplaySettings];
						
						transmissionBuffer[0] = (byte)STHID.FeatureReportID.GetSetDisplaySettings;
						transmissionBuffer[1] = (byte)value;			
						// The display settings report carries all five settings at once. The other
						// fields come from the cache, so a stale cache would push old values back to
						// the device.
						transmissionBuffer[2] = (byte)this._contrast;	
						transmissionBuffer[3] = (byte)this._saturationR;	
						transmissionBuffer[4] = (byte)this._saturationG;	
						transmissionBuffer[5] = (byte)this._saturationB;	
						transmissionBuffer[6] = 0x00;

						int returnValue = STHID.SetFeatureReport(transmissionBuffer, this.CurrentDevice);
						if (returnValue > -1)
						{
							this._brightness = value;
						}
					}
					else
					{
						this._brightness = value;
					}
				}
				else
				{
					this._brightness = value;
				}
			}
		}

		/// <summary>
		/// Follows the same pattern as Brightness, using byte 2. Each getter refreshes only its own
		/// field even though it reads the whole report, so reading Brightness alone leaves the
		/// contrast cache as it was.
		/// </summary>
		public int Contrast
		{
			get
			{
				if (this.CurrentDevice != null)
				{
					byte[] transmissionBuffer = new byte[(int)STHID.FeatureReportLength.GetSetDisplaySettings];
					
					transmissionBuffer[0] = (byte)STHID.FeatureReportID.GetSetDisplaySettings;
					
					int returnValue = STHID.GetFeatureReport(ref transmissionBuffer, this.CurrentDevice);
					if (returnValue > -1)
					{
						this._contrast = transmissionBuffer[2];
					}
				}

				return this._contrast;
			}
			set
			{
				if (value > -1 && value <= 100)
				{
					if (this.CurrentDevice != null)
					{
						byte[] transmissionBuffer = new byte[(int)STHID.FeatureReportLength.GetSetDisplaySettings];
						
						transmissionBuffer[0] = (byte)STHID.FeatureReportID.GetSetDisplaySettings;
						transmissionBuffer[1] = (byte)this._brightness;			
						transmissionBuffer[2] = (byte)value;	
						transmissionBuffer[3] = (byte)this._saturationR;	
						transmissionBuffer[4] = (byte)this._saturationG;	
						transmissionBuffer[5] = (byte)this._saturationB;	
						transmissionBuffer[6] = 0x00;
	
						int returnValue = STHID.SetFeatureReport(transmissionBuffer, this.CurrentDevice);
						
						if (returnValue > -1)
						{
							this._contrast = value;
						}
					}
					else
					{
						this._contrast = value;
					}
				}
				else
				{
					this._contrast = value;
				}
			}
		}

		/// <summary>
		/// Follows the same pattern as Brightness, using byte 3 of the display settings report.
		/// </summary>
		public int SaturationR
		{
			get
			{
				if (this.CurrentDevice != null)
				{
					byte[] transmissionBuffer = new byte[(int)STHID.FeatureReportLength.GetSetDisplaySettings];
					
					transmissionBuffer[0] = (byte)STHID.FeatureReportID.GetSetDisplaySettings;

					int returnValue = STHID.GetFeatureReport(ref transmissionBuffer, this.CurrentDevice);
					if (returnValue > -1)
					{
						this._saturationR = transmissionBuffer[3];
					}
				}

				return this._saturationR;
			}
			set
			{
				if (value > -1 && value <= 100)
				{
					if (this.CurrentDevice != null)
					{
						byte[] transmissionBuffer = new byte[(int)STHID.FeatureReportLength.GetSetDisplaySettings];
						
						transmissionBuffer[0] = (byte)STHID.FeatureReportID.GetSetDisplaySettings;
						transmissionBuffer[1] = (byte)this._brightness;			
						transmissionBuffer[2] = (byte)this._contrast;	
						transmissionBuffer[3] = (byte)value;	
						transmissionBuffer[4] = (byte)this._saturationG;	
						transmissionBuffer[5] = (byte)this._saturationB;	
						transmissionBuffer[6] = 0x00;
	
						int returnValue = STHID.SetFeatureReport(transmissionBuffer, this.CurrentDevice);
						
						if (returnValue > -1)
						{
							this._saturationR = value;
						}
					}
					else
					{
						this._saturationR = value;
					}
				}
				else
				{
					this._saturationR = value;
				}
			}
		}

		/// <summary>
		/// Follows the same pattern as Brightness, using byte 4 of the display settings report.
		/// </summary>
		public int SaturationG
		{
			get
			{
				if (this.CurrentDevice != null)
				{
					byte[] transmissionBuffer = new byte[(int)STHID.FeatureReportLength.GetSetDisplaySettings];
					
					transmissionBuffer[0] = (byte)STHID.FeatureReportID.GetSetDisplaySettings;

					int returnValue = STHID.GetFeatureReport(ref transmissionBuffer, this.CurrentDevice);
					if (returnValue > -1)
					{
						this._saturationG = transmissionBuffer[4];
					}
				}

				return this._saturationG;
			}
			set
			{
				if (value > -1 && value <= 100)
				{
					if (this.CurrentDevice != null)
					{
						byte[] transmissionBuffer = new byte[(int)STHID.FeatureReportLength.GetSetDisplaySettings];
						
						transmissionBuffer[0] = (byte)STHID.FeatureReportID.GetSetDisplaySettings;
						transmissionBuffer[1] = (byte)this._brightness;			
						transmissionBuffer[2] = (byte)this._contrast;	
						transmissionBuffer[3] = (byte)this._saturationR;	
						transmissionBuffer[4] = (byte)value;	
						transmissionBuffer[5] = (byte)this._saturationB;
						transmissionBuffer[6] = 0x00;
	
						int returnValue = STHID.SetFeatureReport(transmissionBuffer, this.CurrentDevice);
						
						if (returnValue > -1)
						{
							this._saturationG = value;
						}
					}
					else
					{
						this._saturationG = value;
					}
				}
				else
				{
					this._saturationG = value;
				}
			}
		}

		/// <summary>
		/// Follows the same pattern as Brightness, using byte 5 of the display settings report.
		/// </summary>
		public int SaturationB
		{
			get
			{
				if (this.CurrentDevice != null)
				{
					byte[] transmissionBuffer = new byte[(int)STHID.FeatureReportLength.GetSetDisplaySettings];
					
					transmissionBuffer[0] = (byte)STHID.FeatureReportID.GetSetDisplaySettings;

					int returnValue = STHID.GetFeatureReport(ref transmissionBuffer, this.CurrentDevice);
					if (returnValue > -1)
					{
						this._saturationB = transmissionBuffer[5];
					}
				}

				return this._saturationB;
			}
			set
			{
				if (value > -1 && value <= 100)
				{
					if (this.CurrentDevice != null)
					{
						byte[] transmissionBuffer = new byte[(int)STHID.FeatureReportLength.GetSetDisplaySettings];
						
						transmissionBuffer[0] = (byte)STHID.FeatureReportID.GetSetDisplaySettings;
						transmissionBuffer[1] = (byte)this._brightness;			
						transmissionBuffer[2] = (byte)this._contrast;	
						transmissionBuffer[3] = (byte)this._saturationR;	
						transmissionBuffer[4] = (byte)this._saturationG;	
						transmissionBuffer[5] = (byte)value;
						transmissionBuffer[6] = 0x00;
	
						int returnValue = STHID.SetFeatureReport(transmissionBuffer, this.CurrentDevice);
						
						if (returnValue > -1)
						{
							this._saturationB = value;
						}
					}
					else
					{
						this._saturationB = value;
					}
				}
				else
				{
					this._saturationB = value;
				}
			}
		}
		
		/// <summary>
		/// UpdateDisplayContent sends one of these values in byte 1 of the SetDisplayContent
		/// report.
		/// </summary>
		[ComVisible(false)]
		public enum DisplayContent
		{
			BlankDisplay = 0x00,
			LogoDisplay = 0x01,
			DefaultDisplay = 0x02
		}

		/// <summary>
		/// Container, Button and Line are sent as the type byte by UploadRegion. None is -1 and is
		/// never put into a report, because UploadRegion sends None slots with the delete report
		/// id. The member names also serve as the type lines of the saved file.
		/// </summary>
		[ComVisible(false)]
		public enum RegionType
		{
			None = -1,
			Container = 0x0,
			Button = 0x1,
			Line = 0x2
		}
	}
}
