using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Collections.Generic;

using EPayslipConsole.EPayslipsService;
using JalteRio;

namespace EPayslipConsole
{
	public partial class UploadForm : System.Windows.Forms.Form
	{
		// Variables passed in
		private string _licenseNo = string.Empty;
		private string _companyName = string.Empty;

		private string _username = string.Empty;
		private string _password = string.Empty;
		private string _documentType = string.Empty;

		private string _payeRef = string.Empty;
		private string _productName = string.Empty;
		private string _filePath = string.Empty;
		private string _errorMessage = string.Empty;
		
		private ArrayList _files = new ArrayList();
		private bool _sending = false;
		private bool _cancelled = false;

		/// <summary>
		/// Builds the PDF list up front so the Load handler can choose between the confirmation
		/// prompt and the "nothing found" message. Any exception here is shown and swallowed, and
		/// the form keeps whatever was listed so far.
		/// </summary>
		public UploadForm(string licenseNo, string companyName, string username, string password, string payeRef, string documentType, string productName, string filePath)
		{
			try
			{
				InitializeComponent();

				// Retrieve calling parameters
				_licenseNo = licenseNo;
				_companyName = companyName;

				_username = username;
				_password = password;
				_documentType = documentType;

				_payeRef = payeRef;
				_productName = productName;

				_filePath = filePath;

				// File names are appended straight onto this folder later, so it must end in a
				// backslash.
				if (!_filePath.EndsWith(@"\"))
				{
					_filePath += @"\";
				}

				// Find PDF's in folder
				ParseFolder(ref _files, _filePath, "PDF");
				Log.LogEvent("Files found: " + _files.Count.ToString("0"));
			}
			catch (Exception ex)
			{
				MessageBox.Show("Fatal Error: " + ex.Message);
			}
		}

		/// <summary>
		/// The whole publish runs synchronously on the UI thread. The Cancel button is only
		/// serviced through the Application.DoEvents calls inside the send loop.
		/// </summary>
		private void UploadForm_Load(object sender, System.EventArgs e)
		{
			// Default form return
			DialogResult formReturn = DialogResult.OK;

			// Process if files found
			if (0 < _files.Count)
			{
				// Change form appearance if for CALTANIA branded customer
				if (_productName == "CALTANIA")
				{
					// For this product name the title changes and the background image is dropped,
					// leaving a plain white form.
					this.Text = "OpenPayslips";
					this.BackgroundImage = null;
					this.BackColor = Color.White;
				}
				else
				{
					this.Text = "IRIS OpenPayslips";
				}

				// Display user message, and confirm user wants to proceed now
				string confirm = string.Empty;
				confirm += "You are about to publish " + _files.Count.ToString("0") + " " + GetDocumentTypeDescription(_documentType, false, true) + " to OpenPayslips." + Environment.NewLine + Environment.NewLine;
				confirm += "Do you want to continue?";

				// Answering No skips the upload but still falls through to the delete below, and
				// the result stays OK. Once any file was found, the PDFs are deleted whatever the
				// outcome.
				if (MessageBox.Show(confirm, this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					// Reset form properties/state
					this.lblMessage.Text = "Publishing " + GetDocumentTypeDescription(_documentType, false, false) + " data for " + _files.Count.ToString("0") + " employee(s)...";

					this.btnButton.Text = "&Cancel";
					this.btnButton.Enabled = true;
					this.Visible = true;
					this.Refresh();

					// Send files to OpenPayslips Web Service
					if (SendFilesIndividually(ref _files))
					{
						// Success
						Log.LogEvent("Upload succeeded");
						this.Visible = false;

						MessageBox.Show(GetDocumentTypeDescription(_documentType, true, true) + " have been published successfully.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						formReturn = DialogResult.OK;
					}
					else
					{
						// Failure
						if (_cancelled)
						{
							// User cancelled, show exclamation
							Log.LogEvent("Upload cancelled");
							MessageBox.Show("Publishing cancelled.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						}
						else
						{
							// Failure, show exclamation
							Log.LogEvent("Upload failed");
							MessageBox.Show(GetDocumentTypeDescription(_documentType, true, true) + " could not be published at this time – please try again later.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						}

						// Cancel and failure both return Cancel to the caller.
						formReturn = DialogResult.Cancel;
					}
				}

				// Clean up PDF's
				DeleteFiles(_filePath, "PDF");

				// Return success/failure; with no files found the form stays up, showing the
				// message until OK is pressed
				DialogResult = formReturn;
			}
			else
			{
				// No files found
				Log.LogEvent("No Files found, aborting");
				// The document type here is whatever the caller passed; when empty, the wording
				// falls back to payslip.
				this.lblMessage.Text = "No " + GetDocumentTypeDescription(_documentType, false, true) + " found to upload";
				this.picIcon.Image = SystemIcons.Exclamation.ToBitmap();
				this.btnButton.Text = "&OK";
				this.btnButton.Enabled = true;
			}
		}

		#region Message Icon
		/// <summary>
		/// Hand maps to the Error system icon. The other listed values map to their namesakes.
		/// </summary>
		public void SetMessageIcon(MessageBoxIcon icon)
		{
			switch (icon)
			{
				case MessageBoxIcon.Asterisk:
					this.picIcon.Image = SystemIcons.Asterisk.ToBitmap();
					break;
				case MessageBoxIcon.Hand:
					this.picIcon.Image = SystemIcons.Error.ToBitmap();
					break;
				case MessageBoxIcon.Exclamation:
					this.picIcon.Image = SystemIcons.Exclamation.ToBitmap();
					break;
				case MessageBoxIcon.Question:
					this.picIcon.Image = SystemIcons.Question.ToBitmap();
					break;
				default:
					// Any other value clears the icon; the disposed image is not kept.
					if (this.picIcon.Image != null)
					{
						this.picIcon.Image.Dispose();
					}
					this.picIcon.Image = null;
					break;
			}
		}
		#endregion

		/// <summary>
		/// This only raises the flag. The send loops see it on their next pass after
		/// Application.DoEvents, so a file already being uploaded finishes first.
		/// </summary>
		private void btnButton_Click(object sender, System.EventArgs e)
		{
			// Set form's cancelled flag
			this._cancelled = true;

			// Indicate to calling object that process has been cancelled
			this.DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// Adds bare file names, not full paths, to arrFiles. The match ignores case because the
		/// name is upper-cased and the extension is passed in upper case.
		/// </summary>
		private void ParseFolder(ref ArrayList arrFiles, string folder, string extension)
		{
			string fileName;

			// Retrieve files within folder
			foreach (string item in Directory.GetFiles(folder))
			{
				// Process PDF only
				fileName = GetFileName(item);

				// A name with fewer than four fields throws while the type is still unset, and
				// that file is left out of the list.
				try
				{
					if (fileName.ToUpper().EndsWith(extension))
					{
						// Document type from first file parsed
						if (_documentType.Length == 0)
						{
							// The name minus its last four characters (the ".PDF") splits on '¦'
							// into reference, email, name, type, period type, period number and
							// year. Field 3 of the first file sets the type for the whole run,
							// unless the caller supplied one.
							_documentType = fileName.Substring(0, fileName.Length - 4).Split('¦')[3];
						}

						// Add to list
						arrFiles.Add(fileName);
					}
				}
				catch (Exception)
				{
					// Silently ignore - could be locked files we don't have access to yet
				}
			}
		}

		/// <summary>
		/// Returns the text after the last backslash or slash and ignores one trailing backslash.
		/// A name with neither is returned whole.
		/// </summary>
		private string GetFileName(string filePath)
		{
			// Remove trailing backslash if present
			if (filePath.EndsWith(@"\"))
			{
				filePath = filePath.Substring(0, filePath.Length - 1);
			}

			// Return filename
			return filePath.Substring(filePath.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
		}

		/// <summary>
		/// Removes every file in the folder whose name ends in the extension, listed or not. Files
		/// that cannot be deleted are left in place without notice.
		/// </summary>
		private void DeleteFiles(string folder, string extension)
		{
			string fileName;

			// Delete all *PDF files in folder
			foreach (string item in Directory.GetFiles(folder))
			{
				// Process PDF only
				fileName = GetFileName(item);

				try
				{
					if (fileName.ToUpper().EndsWith(extension))
					{
						// Delete file
						File.Delete(item);
					}
				}
				catch (Exception)
				{
					// Silently ignore - could be locked files we don't have access to
				}
			}
		}

		/// <summary>
		/// Batch variant. It reads and describes every file first, then sends them all in one
		/// UploadFiles call with the credentials. Progress runs from 10 to 80 while preparing, then
		/// jumps to 100 after the call.
		/// </summary>
		private bool SendFiles(ref ArrayList files)
		{
			bool uploaded = false;
			string[] nameFields;

			int sentCount = 0;
			byte[] fileStream;

			// Show progress to user
			this.pbrProgress.Value = 10;
			this.pbrProgress.Visible = true;

			// Collect the files to send in a single message
			List<RemoteFileInfo> arrFiles = new List<RemoteFileInfo>();

			foreach (string file in files)
			{
				if (_cancelled) break;

				sentCount++;

				// Extract metadata from filename
				Log.LogEvent("Parsing file: " + _filePath + file);

				fileStream = File.ReadAllBytes(_filePath + file);

				nameFields = file.Substring(0, file.Length - 4).Split('¦');

				// Add to list of files in single messages
				RemoteFileInfo fileInfo = new RemoteFileInfo();
				fileInfo.FileName = nameFields[1] + "¦" + nameFields[2] + "¦" + nameFields[3] + " " + GetTaxPeriod(nameFields[4], nameFields[5]) + " " + GetTaxYear(nameFields[6]) + ".PDF";
				fileInfo.Name = nameFields[3] + " " + nameFields[4] + " " + nameFields[5] + " " + GetTaxYear(nameFields[6]);
				fileInfo.Description = nameFields[3] + " " + GetTaxPeriod(nameFields[4], nameFields[5]) + " " + GetTaxYear(nameFields[6]);
				
				fileInfo.ClientReference = nameFields[0];
				fileInfo.contentType = "mimetype/for_pdf";
				fileInfo.Length = fileStream.Length;
				fileInfo.FileByteStream = fileStream;

				// Pay Data payload
				List<FileMetadata> fileMetadata = new List<FileMetadata>();
				fileMetadata.Add(new FileMetadata() { key = "LicenseNo", value = _licenseNo });
				fileMetadata.Add(new FileMetadata() { key = "CompanyName", value = _companyName });

				// PAYE Ref, if known
				if (0 < _payeRef.Length)
				{
					fileMetadata.Add(new FileMetadata() { key = "PAYERef", value = _payeRef });
				}

				// Run year/period info
				fileMetadata.Add(new FileMetadata() { key = "FileYear", value = nameFields[6] });
				fileMetadata.Add(new FileMetadata() { key = "FilePeriod", value = nameFields[4] });
				fileMetadata.Add(new FileMetadata() { key = "FilePeriodNumber", value = nameFields[5] });

				// Employee info
				fileMetadata.Add(new FileMetadata() { key = "EmployeeName", value = nameFields[2] });
				fileMetadata.Add(new FileMetadata() { key = "EmployeeEmail", value = nameFields[1] });

				// File info
				fileMetadata.Add(new FileMetadata() { key = "FileSize", value = fileInfo.Length.ToString("0") });
				fileMetadata.Add(new FileMetadata() { key = "FileDescription", value = fileInfo.Description });
				fileMetadata.Add(new FileMetadata() { key = "File", value = fileInfo.FileName });

				// Assign to information to file
				fileInfo.Metadata = fileMetadata.ToArray();

				// Add to list of files
				arrFiles.Add(fileInfo);

				// Update progress bar
				pbrProgress.Value = 10 + (int)(70m / files.Count * sentCount);
				Application.DoEvents();
			}

			// Attempt to send
			if (!_cancelled)
			{
				// Cancelling during preparation skips the connection check and the send, and the
				// method returns false.
				if (Internet.Connected())
				{
					_sending = true;

					try
					{
						// Process files using Web Service operation
						try
						{
							// Instatiate Web Service
							IPayrollDFFileService wsPayrollDF = new PayrollDFFileServiceClient();
							FileCollectionWithCredentials fileCollection = new FileCollectionWithCredentials(arrFiles.ToArray(), _password, _username);

							// Increment progress bar
							System.Windows.Forms.Application.DoEvents();

							// Send to server
							if (!_cancelled)
							{
								// Upload files
								btnButton.Enabled = false;
								// Cancel is disabled for the blocking call below, since no click
								// is processed until it returns.
								Log.LogEvent("Uploading files");
								DateTime dtStart = DateTime.Now;

								wsPayrollDF.UploadFiles(fileCollection);

								TimeSpan ts = (DateTime.Now - dtStart);
								Log.LogEvent("Time elapsed: " + ts.TotalSeconds.ToString("0") + " seconds");
								uploaded = true;

								// Update progress bar
								pbrProgress.Value = 100;
							}
						}
						catch (System.Exception ex1)
						{
							Log.LogEvent("Error Uploading: " + ex1.Message);
							MessageBox.Show("Cannot upload to the Web Service" + Environment.NewLine + "Error: " + ex1.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
						finally
						{
							btnButton.Enabled = true;

							arrFiles = null;
						}
					}
					catch (System.Exception ex2)
					{
						Log.LogEvent("Error Connecting: " + ex2.Message);
						MessageBox.Show("Cannot connect to the Web Service. " + Environment.NewLine + "Error: " + ex2.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
				else
				{
					// Cannot connect to proxy server
					MessageBox.Show("Cannot connect to the internet. Check that you can logon to your normal internet homepage.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}

				_sending = false;
			}

			return uploaded;
		}

		/// <summary>
		/// One UploadFile call per file, each carrying the username and password. Progress starts
		/// at 10 and adds 80 divided by the file count per successful file; with 4 files it shows
		/// 30, 50, 70, 90, then 100 at the end. It returns true only when the loop ends without a
		/// cancel or an exception, so files skipped after an upload error still count as a
		/// successful run.
		/// </summary>
		private bool SendFilesIndividually(ref ArrayList files)
		{
			bool uploaded = false;
			bool failed = false;
			string[] nameFields;

			int sentCount = 0;
			byte[] fileStream;

			if (Internet.Connected())
			{
				// Show progress to user
				this.pbrProgress.Value = 10;
				this.pbrProgress.Visible = true;
				_sending = true;

				IPayrollDFFileService uploadService = null;

				try
				{
					uploadService = new PayrollDFFileServiceClient();

					foreach (string file in files)
					{
						// Increment progress bar
						System.Windows.Forms.Application.DoEvents();

						// Abort if cancelled
						if (_cancelled) break;

						sentCount++;

						// Extract metadata from filename
						Log.LogEvent("Parsing file: " + _filePath + file);

						fileStream = File.ReadAllBytes(_filePath + file);

						// Same field layout as in ParseFolder. Fields up to index 6 must exist, or
						// the exception ends the run through the outer catch.
						nameFields = file.Substring(0, file.Length - 4).Split('¦');

						// Add to list of files in single messages
						RemoteFileInfoWithCredentials fileInfo = new RemoteFileInfoWithCredentials();
						fileInfo.Username = _username;
						fileInfo.Password = _password;
						// With the fields ref, mail, name, Payslip, M, 3, 2012 this gives
						// "mail¦name¦Payslip June 2012-2013.PDF". Name keeps the raw "M 3"
						// instead.
						fileInfo.FileName = nameFields[1] + "¦" + nameFields[2] + "¦" + nameFields[3] + " " + GetTaxPeriod(nameFields[4], nameFields[5]) + " " + GetTaxYear(nameFields[6]) + ".PDF";
						fileInfo.Name = nameFields[3] + " " + nameFields[4] + " " + nameFields[5] + " " + GetTaxYear(nameFields[6]);
						fileInfo.Description = nameFields[3] + " " + GetTaxPeriod(nameFields[4], nameFields[5]) + " " + GetTaxYear(nameFields[6]);

						fileInfo.ClientReference = nameFields[0];
						fileInfo.contentType = "mimetype/for_pdf";
						fileInfo.Length = fileStream.Length;
						fileInfo.FileByteStream = fileStream;

						// Pay Data payload
						List<FileMetadata> fileMetadata = new List<FileMetadata>();
						fileMetadata.Add(new FileMetadata() { key = "LicenseNo", value = _licenseNo });
						fileMetadata.Add(new FileMetadata() { key = "CompanyName", value = _companyName });

						// PAYE Ref, if known
						if (0 < _payeRef.Length)
						{
							fileMetadata.Add(new FileMetadata() { key = "PAYERef", value = _payeRef });
						}

						// Run year/period info
						fileMetadata.Add(new FileMetadata() { key = "FileYear", value = nameFields[6] });
						fileMetadata.Add(new FileMetadata() { key = "FilePeriod", value = nameFields[4] });
						fileMetadata.Add(new FileMetadata() { key = "FilePeriodNumber", value = nameFields[5] });

						// Employee info
						fileMetadata.Add(new FileMetadata() { key = "EmployeeName", value = nameFields[2] });
						fileMetadata.Add(new FileMetadata() { key = "EmployeeEmail", value = nameFields[1] });

						// File info
						fileMetadata.Add(new FileMetadata() { key = "FileSize", value = fileInfo.Length.ToString("0") });
						fileMetadata.Add(new FileMetadata() { key = "FileDescription", value = fileInfo.Description });
						fileMetadata.Add(new FileMetadata() { key = "File", value = fileInfo.FileName });

						// Assign to information to file
						fileInfo.Metadata = fileMetadata.ToArray();

						// Attempt to upload file
						if (SendFile(ref uploadService, ref fileInfo))
						{
							// Update progress bar
							pbrProgress.Value = 10 + (int)(80m / files.Count * sentCount);
						}
						else
						{
							// Stop immediately as current upload has failed
							if (MessageBox.Show("Cannot upload " + fileInfo.FileName + " to the Web Service" + Environment.NewLine + "Error: " + _errorMessage + Environment.NewLine + Environment.NewLine + "Do you want to continue?", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.Yes)
							{
								// Any answer but Yes stops the run as a cancel. Yes moves on to
								// the next file, and the failed file does not advance the progress
								// bar.
								_cancelled = true;
								break;
							}
						}

						// Tidy up
						fileInfo = null;
						fileMetadata = null;
						nameFields = null;
						fileStream = null;
					}
				}
				catch (System.Exception ex1)
				{
					// An exception outside SendFile aborts all remaining files. Examples are a
					// short file name, an unreadable file or a non-numeric period.
					failed = true;
					Log.LogEvent("Error Connecting: " + ex1.Message);
					MessageBox.Show("Cannot connect to the Web Service. " + Environment.NewLine + "Error: " + ex1.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				finally
				{
					// The client's channel is released whether the run ended well or not.
					if (uploadService != null)
					{
						((ICommunicationObject)uploadService).Abort();
					}
					uploadService = null;
				}

				if (!_cancelled && !failed)
				{
					uploaded = true;
					// Update progress bar
					pbrProgress.Value = 100;
				}
			}
			else
			{
				// Cannot connect to proxy server
				MessageBox.Show("Cannot connect to the internet. Check that you can logon to your normal internet homepage.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			_sending = false;
			return uploaded;
		}

		/// <summary>
		/// Catches every upload exception and keeps its message in _errorMessage for the caller's
		/// prompt, so one failed file does not end the loop. The same client is reused for the next
		/// file.
		/// </summary>
		private bool SendFile(ref IPayrollDFFileService uploadService, ref RemoteFileInfoWithCredentials uploadFile)
		{
			bool uploaded = false;

			try
			{
				// Send to server
				Log.LogEvent("Uploading file " + uploadFile.FileName);
				DateTime dtStart = DateTime.Now;

				uploadService.UploadFile(uploadFile);

				TimeSpan ts = (DateTime.Now - dtStart);
				Log.LogEvent(uploadFile.FileName + " uploaded, Time elapsed: " + ts.TotalSeconds.ToString("0") + " seconds");

				uploaded = true;
			}
			catch (System.Exception webErr)
			{
				_errorMessage = webErr.Message;
				Log.LogEvent("Web Error Uploading: " + uploadFile.FileName + ", Error: " + webErr.Message);
			}

			return uploaded;
		}

		#region Helper methods
		/// <summary>
		/// Takes the start year of the tax year, so "2012" gives "2012-2013". Non-numeric input
		/// throws.
		/// </summary>
		private string GetTaxYear(string currentYear)
		{
			return currentYear + "-" + (Convert.ToInt32(currentYear) + 1).ToString("0000");
		}

		/// <summary>
		/// Months count from April, so period 10 is January, and a month outside 1 to 12 gives
		/// "Unknown". Weeks are padded to two digits, so "5" gives "Week 05". A non-numeric period
		/// number throws for M and W.
		/// </summary>
		private string GetTaxPeriod(string currentPeriodType, string currentPeriodNo)
		{
			if (currentPeriodType == "M")
			{
				// Months and Quarters have standard tax calendars
				switch (Convert.ToInt32(currentPeriodNo))
				{
					case 1:
						return "April";
					case 2:
						return "May";
					case 3:
						return "June";
					case 4:
						return "July";
					case 5:
						return "August";
					case 6:
						return "September";
					case 7:
						return "October";
					case 8:
						return "November";
					case 9:
						return "December";
					case 10:
						return "January";
					case 11:
						return "February";
					case 12:
						return "March";
					default:
						return "Unknown";
				}
			}
			else if (currentPeriodType == "W")
			{
				// Weeks equal week numbers in the tax year
				return "Week " + Convert.ToInt32(currentPeriodNo).ToString("00");
			}
			else if (currentPeriodType == "A")
			{
				// Annual
				return "Annual";
			}
			else
			{
				// Unknown Tax calendar
				return "?";
			}
		}
		#endregion

		#region Payslip and P60 Methods
		private bool MultipleFilesFound()
		{
			// Returns true if more than one file found
			return 1 < _files.Count;
		}

		private string GetDocumentTypeDescription(string documentType)
		{
			// Returns correct payslip / P60 / other description
			return GetDocumentTypeDescription(documentType, false, true);
		}

		private string GetDocumentTypeDescription(string documentType, bool capitaliseFirstLetter)
		{
			// Returns correct payslip / P60 / other description
			return GetDocumentTypeDescription(documentType, capitaliseFirstLetter, true);
		}

		/// <summary>
		/// Any type other than P60, in any case, is described as payslip. P60 is never capitalised
		/// further, and isPlural appends "(s)". For example, ("P60", true, true) gives "P60(s)" and
		/// ("X", true, false) gives "Payslip".
		/// </summary>
		private string GetDocumentTypeDescription(string documentType, bool capitaliseFirstLetter, bool isPlural)
		{
			// Returns correct payslip / P60 / other description
			string description;

			switch (documentType.ToUpper())
			{
				case "P60":
					description = "P60";
					capitaliseFirstLetter = false;
					break;
				default:
					// Default to payslip
					description = "payslip";
					break;
			}

			// Capitalise
			if (capitaliseFirstLetter)
			{
				if (1 < description.Length)
				{
					description = description.Substring(0, 1).ToUpper() + description.Substring(1, description.Length - 1);
				}
				else
				{
					// Single character
					description = description.ToUpper();
				}
			}

			// Add plural of singular
			if (isPlural) description += "(s)";

			// Return updated description
			return description;
		}
		#endregion
	}
}
