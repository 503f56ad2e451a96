using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;

using AuxClasses;

namespace SpectralData
{
    public class SpectraSet
    {
        /// <summary>
        /// Spectra in this list share the collection's Wavelengths instance, which is assigned to
        /// them through the Wavelengths setter and in Load.
        /// </summary>
        internal List<Spectrum> items = new List<Spectrum>();         

        private string filename = "";
        private string userName = "";
        private string comments = "";
        private string deviceName = "";
        private string deviceManufacturer = "";
        private string deviceSerialNo = "";
        private int selectedIndex = -1;

        /// <summary>
        /// Both stacks are created with the same capacity, undoStackSize.
        /// </summary>
        private DropoutStack<SpectrumCmd> undoStack = new DropoutStack<SpectrumCmd>(undoStackSize);
        private DropoutStack<SpectrumCmd> redoStack = new DropoutStack<SpectrumCmd>(undoStackSize);
        private bool undoEnabled = true;
        private Random rnd = new Random();

        private enum FileType
        {
            Unknown = 0,
            Default = 1,
        }

        /// <summary>
        /// Gets the spectrum at the specified index. An exception is thrown if the index is out of range.
        /// </summary>
        public Spectrum this[int i]
        {
            get
            {
                if (i < 0 || i >= items.Count)
                    throw new IndexOutOfRangeException("Spectrum index " + i.ToString() + " is out of range.");
                return items[i];
            }
            // Replacing a spectrum marks the collection as modified but raises no event. Callers
            // raise DataChanged themselves.
            internal set
            {
                if (i < 0 || i >= items.Count)
                    throw new IndexOutOfRangeException("Spectrum index " + i.ToString() + " is out of range while writing.");
                items[i] = value;
                modified = true;
            }
        }

        /// <summary>
        /// Returns the number of spectra in this collection.
        /// </summary>
        public int Count
        {
            get
            {
                return items.Count;
            }
        }       

        /// <summary>
        /// Returns all spectra as an array.
        /// </summary>
        /// <returns></returns>
        public Spectrum[] ToArray()
        {
            // The array is new, but its elements are the same Spectrum objects as in the
            // collection.
            Spectrum[] arr = new Spectrum[items.Count];
            for (int i = 0; i < items.Count; i++)
                arr[i] = items[i];
            return arr;
        }

        /// <summary>
        /// Returns the index of the spectrum with the specified name, -1 if no spectrum with the respective name is present in this collection.
        /// </summary>
        /// <param name="SpectrumName">Spectrum name</param>
        public int IndexOfName(string SpectrumName)
        {
            for (int i = 0; i < items.Count; i++)
                if (items[i].Name == SpectrumName)
                    return i;
            return -1;
        }
        

        private Wavelengths wavelengths;

        /// <summary>
        /// Gets and sets the wavelengths of this collection.
        /// </summary>
        public Wavelengths Wavelengths
        {
            get
            {
                return wavelengths;
            }
            internal set
            {
                // Assigning the axis also points every existing spectrum at the same instance, so
                // all of them share one axis object.
                wavelengths = value;
                foreach (Spectrum sp in items)
                    sp.Wavelengths = wavelengths;
            }
        }

        
        /// <summary>
        /// Gets the 'modified' property. Whenever this collection is changed, this property is set to true.
        /// </summary>
        public bool Modified 
        {
            get
            {
                // An empty collection never reports Modified. Deleting everything is reported
                // through ModifiedDeleted instead.
                return modified && this.Count > 0;
            }
        }

        internal bool modified = false;

        /// <summary>
        /// Returns true if the collection was modified and all spectra were deleted.
        /// </summary>
        public bool ModifiedDeleted
        {
            get
            {
                return modified && this.Count == 0;
            }
        }

        /// <summary>
        /// Gets the filename of the loaded or saved file. May be an empty string.
        /// </summary>
        public string Filename
        {
            get
            {
                return filename;
            }
            internal set
            {
                filename = value;
            }
        }

        /// <summary>
        /// Gets the user name as defined in the loaded or saved file. May be an empty string.
        /// </summary>
        public string UserName
        {
            get
            {
                return userName;
            }
            internal set
            {
                userName = value;
            }
        }
        
        /// <summary>
        /// Gets the comments as defined in the loaded or saved file. May be an empty string.
        /// </summary>
        public string Comments 
        { 
            get
            {
                return comments;
            } 
            internal set
            {
                comments = value;
            }
        }

        /// <summary>
        /// Gets the device name as defined in the loaded or saved file. May be an empty string.
        /// </summary>
        public string DeviceName 
        {
            get
            {
                return deviceName;
            } 
            internal set
            {
                deviceName = value;
            }
        }

        /// <summary>
        /// Gets the device manufactorer name as defined in the loaded or saved file. May be an empty string.
        /// </summary>
        public string DeviceManufacturer 
        {
            get
            {
                return deviceManufacturer;
            } 
            internal set
            {
                deviceManufacturer = value;
            }
        }

        /// <summary>
        /// Gets the device serial number as defined in the loaded or saved file. May be an empty string.
        /// </summary>
        public string DeviceSerialNo 
        {
            get
            {
                return deviceSerialNo;
            } 
            internal set
            {
                deviceSerialNo = value;
            }
        }

        /// <summary>
        /// Returns the index of the selected spectrum, -1 if no spectrum is selected or -1*(number of spectra) if more than one spectrum is selected.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return selectedIndex;
            }
        }

        /// <summary>
        /// One selected spectrum gives its index, and none gives -1. Several selected spectra give
        /// minus their count, so three selected gives -3.
        /// </summary>
        private void UpdateSelectedIndex()
        {
            int count = 0;
            for (int i = 0; i < items.Count; i++)
                if (items[i].Selected)
                {
                    count++;
                    selectedIndex = i;
                }
            if (count == 0)
                selectedIndex = -1; // no spectrum selected                
            else if (count > 1)
                selectedIndex = -count;
        }

        /// <summary>
        /// Returns the indices of all selected spectra.
        /// </summary>
        /// <returns></returns>
        public int[] GetSelectedIndices()
        {
            List<int> indices = new List<int>();
            for (int i=0; i<items.Count; i++)
                if (items[i].Selected)
                    indices.Add(i);
            return indices.ToArray();
        }

        /// <summary>
        /// Removes the visual selection from all spectra in this collection.
        /// </summary>
        public void ClearSelectedSpectra()
        {
            for (int i = 0; i < this.Count; i++)
                items[i].Selected = false;
        }

        /// <summary>
        /// Returns true if there is at least one selected spectrum, otherwise false.
        /// </summary>
        internal bool AnySelected
        {
            get
            {
                for (int i = 0; i < items.Count; i++)
                    if (items[i].Selected)
                        return true;
                return false;
            }
        }

        /// <summary>
        /// Needs to be called after the SelectedRange of a spectrum has been changed, since there is no event for that.
        /// </summary>
        public void DoSelectedRangeChanged()
        {
            // The selected range is recalculated only for a single selection. With several
            // selected, selectedIndex is negative and only the event is raised.
            if (selectedIndex >= 0)
            {
                if (selectedIndex >= items.Count)
                    throw new IndexOutOfRangeException("Internal error: selected index is invalid.");
                items[selectedIndex].CalculateSelectedRangeValues();
            }
            if (this.SelectedRangeChanged != null)
                this.SelectedRangeChanged(this, new EventArgs());
        }

        /// <summary>
        /// Is raised when any change occurs in this collection.
        /// </summary>
        public event EventHandler DataChanged;

        /// <summary>
        /// Is raised when the undo/redo options change.
        /// </summary>
        public event EventHandler UndoRedoChanged;
        
        /// <summary>
        /// Is raised when the visibility of any spectrum has changed.
        /// </summary>
        public event EventHandler VisibilityChanged;

        /// <summary>
        /// Is raised when the selected spectrum changes.
        /// </summary>
        public event EventHandler SelectedSpectrumChanged;

        /// <summary>
        /// Is raised when the selected range of a spectrum changes.
        /// </summary>
        public event EventHandler SelectedRangeChanged;

        /// <summary>
        /// Is raised when the 'LastSpectrumIsCurrent' property changed.
        /// </summary>
        public event EventHandler LastSpectrumIsCurrentChanged;

        private bool suspendEvents = false;

        /// <summary>
        /// This can be used to suspend events while several changes are done in a row. DataChanged events have to be resumed 
        /// afterwards by calling DoDataChanged() or by setting SuspendEvents to false again.
        /// </summary>
        public bool SuspendEvents
        {
            get
            {
                return suspendEvents;
            }
            // Setting the property to false always raises DataChanged, even if nothing changed
            // while events were suspended.
            set
            {
                suspendEvents = value;
                if (!suspendEvents)
                    DoDataChanged();
            }
        }

        /// <summary>
        /// Raises the DataChanged event, taking into account the SuspendEvents property.
        /// </summary>
        public void DoDataChanged()
        {
            if (suspendEvents)
                return;
            // The selection index is refreshed before listeners are notified, so handlers see a
            // SelectedIndex that matches the data.
            UpdateSelectedIndex();
            if (this.DataChanged != null)
                this.DataChanged(this, new EventArgs());
        }

        /// <summary>
        /// Raises the VisibilityChanged event, regardless of the SuspendEvents property.
        /// </summary>
        public void DoVisibilityChanged()
        {
            if (this.VisibilityChanged != null)
                this.VisibilityChanged(this, new EventArgs());
        }

        /// <summary>
        /// Raises the SelectedSpectrumChanged event, regardless of the SuspendEvents property.
        /// </summary>
        public void DoSelectionChanged()
        {
            UpdateSelectedIndex();
            if (this.SelectedSpectrumChanged != null)
                this.SelectedSpectrumChanged(this, new EventArgs());
        }

        /// <summary>
        /// Executes the given command and pushes it onto the undo stack. All subsequent data changes have to go through 
        /// this method so that undo/redo commands can be reproduced.
        /// </summary>
        /// <param name="cmd"></param>
        public void Do(SpectrumCmd cmd)
        {
            // The command runs before it is recorded. If Execute throws, neither stack is touched.
            // A new command clears the redo history because the redo commands no longer follow
            // from the current state.
            cmd.Execute();
            if (undoEnabled)
            {
                undoStack.Push(cmd);
                redoStack.Clear();
                if (this.UndoRedoChanged != null)
                    this.UndoRedoChanged(this, new EventArgs());
            }
            DoDataChanged();
        }

        /// <summary>
        /// Can unexecute the most recent undoable command. Raises the DataChanged and UndoRedoChanged event.
        /// </summary>
        public void Undo()
        {
            // The stack is popped without a check, so callers test CanUndo first.
            SpectrumCmd cmd = undoStack.Pop();
            cmd.UnExecute();
            redoStack.Push(cmd);
            DoDataChanged();
            if (this.UndoRedoChanged != null)
                this.UndoRedoChanged(this, new EventArgs());
       }

        /// <summary>
        /// Redoes the most recently canceled command.  Raises the DataChanged and UndoRedoChanged event.
        /// </summary>
        public void Redo()
        {
            // The stack is popped without a check, so callers test CanRedo first.
            SpectrumCmd cmd = redoStack.Pop();
            cmd.Execute();
            undoStack.Push(cmd);
            DoDataChanged();
            if (this.UndoRedoChanged != null)
                this.UndoRedoChanged(this, new EventArgs());
       }

        /// <summary>
        /// True if there is a command on the undo stack.
        /// </summary>
        public bool CanUndo 
        { 
            get
            {
                // Returns true if there are any commands stored on the undo stack.
                return (undoStack.Count != 0);
            }
        }

        /// <summary>
        /// True if there is a command on the redo stack.
        /// </summary>
        public bool CanRedo 
        { 
            get
            {
                // Returns true is there are any commands stored on the redo stack.
                return (redoStack.Count != 0);
            }
        }

        /// <summary>
        /// Describes the most recently executed operation.
        /// </summary>
        public string UndoDescription 
        { 
            get
            {
                // The UndoDescription returns the description of the most recently executed command/operation.
                return undoStack.Peek().ToString();
            }
        }

        /// <summary>
        /// Describes the most recently cancelled operation.
        /// </summary>
        public string RedoDescription 
        { 
            get
            {
                // The RedoDescription returns the description of the most recently cancelled command/operation
                return redoStack.Peek().ToString();
            }
        }
        
        private void ClearUndoRedoStacks()
        {
            undoStack.Clear();
            redoStack.Clear();
            if (UndoRedoChanged != null)
                UndoRedoChanged(this, EventArgs.Empty);
        }

        private const int undoStackSize = 1000;

        /// <summary>
        /// Gets or sets whether Undo is enabled. If set to false, all undo/redo stacks are cleared.
        /// </summary>
        public bool UndoEnabled
        {
            get
            {
                return undoEnabled;
            }
            set
            {
                // Disabling undo discards both histories. Enabling it again starts with empty
                // stacks.
                undoEnabled = value;
                if (!undoEnabled)
                    ClearUndoRedoStacks();
            }
        }

        /// <summary>
        /// Shows all spectra including the current spectrum.
        /// </summary>
        public void ShowAll()
        {
            foreach (Spectrum sp in items)
                sp.Visible = true;
            DoVisibilityChanged();
        }

        /// <summary>
        /// Hides all spectra including the current spectrum.
        /// </summary>
        public void HideAll()
        {
            foreach (Spectrum sp in items)
                sp.Visible = false;
            DoVisibilityChanged();
        }

        /// <summary>
        /// Selects all spectra.
        /// </summary>
        public void SelectAll()
        {
            foreach (Spectrum sp in items)
                sp.Selected = true;
            DoSelectionChanged();
        }

        /// <summary>
        /// Returns true if the last spectrum is the current spectrum.
        /// </summary>
        public bool LastSpectrumIsCurrent
        {
            get
            {
                if (items.Count == 0)
                    return false;
                // Only the last spectrum can carry the current-spectrum role, and it is recognised
                // by name alone.
                return items[items.Count - 1].Name == CurrentSpectrumName;
            }
            internal set
            {
                if (items.Count == 0)
                    throw new InvalidOperationException("No spectrum present.");
                Spectrum sp = items[items.Count - 1];
                if (value)
                {
                    if (sp.Name != CurrentSpectrumName)
                        sp.Name = CurrentSpectrumName;
                }
                else
                {
                    // A spectrum that loses the reserved name becomes "spectrum N", where N is the
                    // number of spectra. With 4 spectra it is named "spectrum 4".
                    if (sp.Name == CurrentSpectrumName)
                        sp.Name = "spectrum " + items.Count.ToString();
                }
                if (LastSpectrumIsCurrentChanged != null)
                    LastSpectrumIsCurrentChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Name under which 'current spectrum' data is stored.
        /// </summary>
        public const string CurrentSpectrumName = "current spectrum";

        /// <summary>
        /// Name unde which a spectrum imported via pressing the mouse button is stored.
        /// </summary>
        public const string MaxSpectrumName = "maximum spectrum";


        /// <summary>
        /// Contains ASCII import log after the last import.
        /// </summary>
        public static string LastImportLog = null;


        /// <summary>
        /// Loads an ASCII file. Throws exception on failure.
        /// </summary>
        /// <param name="Filename"></param>
        public void Load(string Filename)
        {
            AsciiTable tbl = null;
           

            try
            {
                using (FileStream fs = new FileStream(Filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    bool compressed;
                    // The reader is opened with leaveOpen set to true so that disposing it does
                    // not close the file stream, which is rewound and read again below.
                    using (BinaryReader reader = new BinaryReader(fs, new UTF8Encoding(), true))
                        compressed = (reader.ReadInt32() == 0x04034b50);
                    // Rewinding is required because the signature check consumed four bytes, and
                    // both the ZIP reader and the text parser expect to start at the beginning.
                    fs.Seek(0, SeekOrigin.Begin);
                    if (compressed)
                    {
                        using (ZipArchive arch = new ZipArchive(fs, ZipArchiveMode.Read, true))
                        {
                            // Only the first entry of the archive is read; any further entries are
                            // ignored.
                            using (Stream stream = arch.GetEntry(arch.Entries[0].FullName).Open())
                                tbl = new AsciiTable(stream); 
                        }
                    }
                    else
                    {
                        tbl = new AsciiTable(fs);
                    }
                }
                LastImportLog = tbl.Log;


                if (tbl.NumDataColumns == 0)
                    throw new Exception("No data columns found in file.");

                if (tbl.NumDataLines == 0)
                    throw new Exception("No data lines found in file.");

                if (tbl.NumDataLines == 1)
                    throw new Exception("Only one data line found in file.");
            }
            catch (Exception exc)
            {
                // Any load failure is rethrown with the import log appended, so the message shows
                // how far parsing got. If the table was never built, the message is passed on
                // unchanged.
                throw new Exception(exc.Message + (tbl == null ? "" : (Environment.NewLine + Environment.NewLine + "File import log: " + Environment.NewLine + tbl.Log)));
            }


            // With a single data column there is no wavelength column. Index -1 makes the fill
            // loop below use the pixel index as the wavelength, so three lines give 0, 1, 2.
            int wavelengthColumn = (tbl.NumDataColumns > 1 ? 0 : -1);
            int firstDataColumn = (tbl.NumDataColumns > 1 ? 1 : 0);
            int numSpectra = tbl.NumDataColumns - firstDataColumn;
            int numWavelengths = tbl.NumDataLines;




            // Existing spectra are removed before parsing so that the new ones can be appended to
            // an empty list. The catch at the end calls UnExecute to restore them if anything
            // fails.
            DeleteAllSpectraCmd cmddel = new DeleteAllSpectraCmd(this);
            cmddel.Execute();    // delete BEFORE loading, this deletion itself is not undoable
            try
            {                
                // Trailing spectrum columns that hold NaN in any line are dropped, working
                // backwards until a complete column is found. If no column is complete, the load
                // fails below.
                for (int i = numSpectra - 1; i >= 0; i--)
                {
                    bool complete = true;
                    for (int j = 0; j < numWavelengths; j++)
                        if (double.IsNaN(tbl.Values[i + firstDataColumn, j]))
                        {
                            complete = false;
                            break;
                        }
                    if (complete)
                        break;
                    numSpectra--;
                }
                if (numSpectra == 0)
                    throw new Exception("Not all data lines contain values.");

                // The list is still empty at this point, so the setter only stores the axis. The
                // spectra created below receive it through their constructor.
                Wavelengths = new Wavelengths(numWavelengths);
                wavelengths.Unit = new Unit("nm");
                for (int i = 0; i < numSpectra; i++)
                    items.Add(new Spectrum("Spectrum " + (i + 1).ToString(), wavelengths, DateTime.MinValue));
                bool colored = false;
                bool nameLineRead = false;
                
                // check for special header formats

                /* SPECTRAview */
                if (tbl.HeaderLines.Length > 10 && tbl.HeaderLines[0] == "Gamut" && tbl.HeaderLines[10].StartsWith("Wavelengths;Spectrum"))
                    ParseCustomHeaderQalif(tbl);

                /* IBSEN.Flame */
                else if (tbl.HeaderLines.Length == 3 && tbl.HeaderLines[0].StartsWith("Pixels\tWavelength\t"))
                    ParseCustomHeaderIbsen(tbl, ref wavelengthColumn, ref firstDataColumn, ref numSpectra);            
                else

                /* general case: keyword-value pairs */
                for (int hl = 0; hl < tbl.HeaderLines.Length; hl++)
                {
                    string line = tbl.HeaderLines[hl];
                    string keyword = line;
                    string value = "";
                    string[] values = null;
                    // Only the first delimiter, '=' or ':' splits keyword from value; later ones
                    // stay inside the value. A line with none of these keeps the whole line as its
                    // keyword, with its case unchanged.
                    for (int j = 0; j < line.Length; j++)
                        if (line[j] == tbl.ColumnDelimiter || line[j] == '=' || line[j] == ':')   // also check for ':' because the encoder uses this as a delimiter
                        {
                            keyword = line.Substring(0, j).ToLower().Trim(' ');
                            if (line[j] == '=' || line[j] == ':')
                                if (j < line.Length - 1 && line[j + 1] == tbl.ColumnDelimiter)
                                    j++;    // skip next column delimiter, if there is one after '=' or ':'

                            value =  AsciiTable.StripQuotationMarks(line.Substring(j + 1));
                            
                            // Per-spectrum values are split only when there is a data column after
                            // the wavelength column. A single value is copied to every spectrum;
                            // fewer values than spectra leave values null, and keys that check for
                            // null then skip the line.
                            if (firstDataColumn > 0)
                            {
                                values = tbl.SplitLine(value);
                                if (values.Length == 1)
                                {
                                    string v = values[0];
                                    values = new string[numSpectra];
                                    for (int m=0; m<numSpectra; m++)
                                        values[m] = v;
                                }
                                else if (values.Length < numSpectra)
                                    values = null;
                            }
                            
                            break;
                        }

                    // "SPECTRUM DATA FILE" contains no delimiter, so it reaches this point
                    // unlowered and becomes "SPECTRUMDATAFILE", matching the first case. All other
                    // keywords arrive lower-cased, so "Pixel Count:" becomes "pixelcount".
                    keyword = keyword.Replace(" ", "");     // tolerate blanks in key words

                    // The keys here must stay in step with the lines written by SaveToStream,
                    // after lower-casing and removing blanks. "ExposureTime:" is written there and
                    // matched here as "exposuretime".
                    switch (keyword)
                    {
                        case "SPECTRUMDATAFILE":
                            break;
                        case "spectrumcount":
                            // These cases read values[0] without a null check, so they rely on the
                            // header line having produced a value list.
                            if (Int32.Parse(values[0]) != numSpectra)
                                throw new Exception("SpectrumCount value in file does not match actual data.");
                            break;
                        case "pixelcount":
                            if (Int32.Parse(values[0]) != numWavelengths)
                                throw new Exception("PixelCount value in file does not match actual data.");
                            break;
                        case "wavelengthunit":
                            wavelengths.Unit.SetFromString(values[0].Trim());
                            break;
                        case "intensityunit":
                            // "continue" moves on to the next header line. It does not leave the
                            // switch the way break does.
                            if (values == null)
                                continue;
                            for (int i = 0; i < numSpectra; i++)
                            {
                                string val = values[i].Trim();
                                // Files that store the intensity unit as "absorbanceLog10" are
                                // read as "AU". The values "unknown" and "arbitrary" leave the
                                // spectrum's unit as it is.
                                if (val == "absorbanceLog10")               /* old file format problem workaround */
                                    val = "AU";
                                if (val != "unknown" && val != "arbitrary")
                                    items[i].IntensityUnit.SetFromString(val);
                            }
                            break;                            
                        case "username":
                            userName = values[0];
                            break;
                        case "samplename":
                            for (int i = 0; i < numSpectra; i++)
                                items[i].Sample = values[0];
                            break;
                        case "comments":
                            if (comments != "")
                                comments += Environment.NewLine;
                            comments += values[0];
                            break;
                        case "lightsource":
                            // The raw value text is tested, so an empty light source adds nothing
                            // to the comments.
                            if (value.Trim() != "")
                            {
                                if (comments != "")
                                    comments += Environment.NewLine;
                                comments += "Light Source: " + values[0];
                            }
                            break;
                        case "devicename":
                            deviceName = values[0];
                            break;
                        case "devicemanufacturer":
                            deviceManufacturer = values[0];
                            break;
                        case "deviceserialnumber":
                        case "deviceserialno":
                            deviceSerialNo = values[0];
                            break;
                        case "name":
                        case "spectrumname":
                            if (values == null)     // name is not a logical range, but one could think of this being a multi-line comment
                                continue;

                            // this is a recovery attempt for writing/reading illegal characters. See SaveToStream()
                            for (int i = 0; i < numSpectra; i++) 
                            {
                                items[i].Name = values[i].Trim();
                                if (items[i].Name == CurrentSpectrumName)
                                    items[i].Name = "last spectrum";
                            }
                            // Once a name line has been read, the fallback in the default case no
                            // longer overwrites the names.
                            nameLineRead = true;
                            break;                            
                        case "date":
                        case "dateandtime":
                            if (values == null)
                                continue;
                            for (int i=0; i<numSpectra; i++)
                                if (DateTime.TryParse(values[i], CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out DateTime dateval))         // try retaining time zone
                                    items[i].TimeStamp = dateval;
                                else if (DateTime.TryParse(values[i], CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out dateval))
                                    items[i].TimeStamp = dateval;               // else discard other time zones
                            break;
                        case "exposuretime":
                        case "exposuretime[ms]":
                            if (values == null)
                                continue;
                            for (int i=0; i<numSpectra; i++)
                                items[i].ExposureTime = float.Parse(values[i], CultureInfo.InvariantCulture);
                            break;
                        case "averaging":
                        case "temporalavg":
                            if (values == null)
                                continue;
                            for (int i=0; i<numSpectra; i++)
                                items[i].Averaging = Int32.Parse(values[i], CultureInfo.InvariantCulture);
                            break;
                        case "ccdloadlevel":
                        case "loadlevel":
                        case "loadlevel[%]":
                            if (values == null)
                                continue;
                            for (int i=0; i<numSpectra; i++)
                                items[i].LoadLevel = float.Parse(values[i], CultureInfo.InvariantCulture);
                            break;
                        case "sensortemperature[°c]":
                        case "temperature":
                            if (values == null)
                                continue;
                            for (int i=0; i<numSpectra; i++)
                                items[i].SensorTemperature = float.Parse(values[i], CultureInfo.InvariantCulture);
                            break;
                        case "diagramcolor":
                            if (values == null)
                                continue;
                            for (int i=0; i<numSpectra; i++)
                                items[i].Color = ColorTranslator.FromWin32(Int32.Parse(values[i], CultureInfo.InvariantCulture));
                            colored = true;
                            break;
                        case "exposuresettings":
                            if (values == null)
                                continue;
                            for (int i=0; i<numSpectra; i++)
                                items[i].ExposureSettings = Int32.Parse(values[i], CultureInfo.InvariantCulture);
                            break;
                        case "processingsteps":
                            break;
                        case "appliedprocessing":
                            if (values == null)
                                continue;
                            for (int i=0; i<numSpectra; i++)
                                items[i].AppliedProcessing = Int32.Parse(values[i], CultureInfo.InvariantCulture);
                            break;
                        case "sample":
                            if (values == null)
                                continue;
                            for (int i=0; i<numSpectra; i++)
                                items[i].Sample = values[i].Trim();
                            break;
                        // An unknown keyword on the last header line is taken as the line of
                        // spectrum names, unless a Name line was already read. Unknown keywords on
                        // earlier lines that carry a value are appended to the comments.
                        default:
                            // additionally check if the line is the last one of the header ...
                            if (hl == tbl.HeaderLines.Length - 1)
                            {
                                // ... and if yes, then check if it contains the spectrum names
                                if (!nameLineRead)
                                {
                                    // With no wavelength column there is a single spectrum, so the
                                    // whole line becomes its name.
                                    if (firstDataColumn == 0)
                                        items[0].Name = line;    // if no logged name line, use this
                                    else if (values != null)
                                        for (int i = 0; i < numSpectra; i++)
                                            items[i].Name = values[i].Trim();
                                }
                            }
                            else if (value != "")
                            {
                                if (comments != "")
                                    comments += Environment.NewLine;
                                comments += line.TrimEnd(tbl.ColumnDelimiter);
                            }
                            break;

                    }
                }

                // the diagram colors have not been read because the file did not have such an entry, create random colors.
                if (!colored)
                    for (int i = 0; i < numSpectra; i++)
                        items[i].Color = GetNewColor();

                
                // Values are copied after all header parsing, because the IBSEN parser may have
                // shifted wavelengthColumn and firstDataColumn.
                for (int i = 0; i < numWavelengths; i++)
                {
                    if (wavelengthColumn >= 0)
                        wavelengths.Lambdas[i] = tbl.Values[wavelengthColumn, i];
                    else
                        wavelengths.Lambdas[i] = i;

                    for (int j = 0; j < numSpectra; j++)
                        items[j].Values[i] = tbl.Values[j + firstDataColumn, i];
                }

                // check that wavelength axis is monotonically increasing or decreasing:

                if (wavelengths.IsAscending)
                {
                    for (int i = 1; i < numWavelengths; i++)
                        if (wavelengths.Lambdas[i] < wavelengths.Lambdas[i - 1])
                            throw new Exception("Wavelengths are not monotonically increasing at " + ((float)wavelengths.Lambdas[i] + " " + wavelengths.Unit).ToString() + ".");
                }
                else
                {
                    for (int i = 1; i < numWavelengths; i++)
                        if (wavelengths.Lambdas[i] > wavelengths.Lambdas[i - 1])
                            throw new Exception("Wavelengths are not monotonically decreasing at " + ((float)wavelengths.Lambdas[i] + " " + wavelengths.Unit).ToString() + ".");
                }



                // Now that all spectra are added to this set, its members points to the set's wavelength array.
                // The spectra can now be updated, i.e. values of the selected range are calculated.
                wavelengths.CalculateWavelengthValues();
                for (int i = 0; i < numSpectra; i++)
                    items[i].CalculateSpectrumValues();

                // The filename is recorded and modified is cleared only after parsing has
                // succeeded. A failed load therefore leaves both as they were.
                filename = Filename;
                modified = false;



                // After a load exactly one spectrum is selected, the first one, so SelectedIndex
                // becomes 0 on the DataChanged call below.
                ClearSelectedSpectra();
                if (this.Count > 0)
                    items[0].Selected = true;


                // Undo history belongs to the data that was replaced, so it is cleared instead of
                // being kept.
                ClearUndoRedoStacks();
                DoDataChanged();
            }
            catch
            {
                cmddel.UnExecute();
                throw;
            }
        }

        /// <summary>
        /// In this header format a key line is followed by its value line, and ++i consumes the
        /// value line. The loop stops one line before the end, so the final column-caption line is
        /// never treated as a key.
        /// </summary>
        private void ParseCustomHeaderQalif(AsciiTable tbl)
        {
            string[] hl = tbl.HeaderLines;
            // no exception handling here because caller takes care of it
            for (int i=0; i<hl.Length - 1; i++)
            {
                string key = hl[i].TrimEnd(tbl.ColumnDelimiter);
                switch (key)
                {
                    case "Exposure(ms)":
                        float expovalue = 0;
                        // The exposure is stored in milliseconds and converted by 0.001, so 250 ms
                        // becomes 0.25. If parsing fails, TryParse sets the value to 0.
                        float.TryParse(hl[++i].TrimEnd(tbl.ColumnDelimiter), NumberStyles.Float, tbl.NumberFormat, out expovalue); 
                        for (int j=0; j<items.Count; j++)
                    	    items[j].ExposureTime = expovalue * 0.001F;
                        break;
                    case "Temperature":
                        float tempvalue = 0;
                        // A trailing "C" and then "°" are trimmed, so "25.5°C" parses as 25.5.
                        float.TryParse(hl[++i].TrimEnd(tbl.ColumnDelimiter).TrimEnd('C').TrimEnd('°'), NumberStyles.Float, tbl.NumberFormat, out tempvalue);
                        for (int j=0; j<items.Count; j++)
                    	    items[j].SensorTemperature = tempvalue;
                        break;
                    default:
                        comments += hl[i] + ": " + hl[++i] + Environment.NewLine;
                        break;
                }
            }
        }


        /// <summary>
        /// The first column of this format holds pixel numbers, so every column index moves one to
        /// the right. The spectrum that was counted for the extra column is removed from the end of
        /// the list.
        /// </summary>
        private void ParseCustomHeaderIbsen(AsciiTable tbl, ref int wavelengthColumn, ref int firstDataColumn, ref int numSpectra)
        {
            wavelengthColumn++;
            firstDataColumn++;
			numSpectra--;
            items.RemoveAt(items.Count - 1);
			string[] dateline = tbl.SplitLine(tbl.HeaderLines[0]);
			string[] timeline = tbl.SplitLine(tbl.HeaderLines[1]);
			string[] nameline = tbl.SplitLine(tbl.HeaderLines[2]);
			for (int i=0; i<numSpectra; i++)
			{
				// The two header cells are joined with a blank and must together match "yyyy-MM-dd
				// HH:mm:ss". Spectra whose cells don't match keep their previous timestamp. Cells
				// start at index 2, after the pixel and wavelength captions.
				if (DateTime.TryParseExact(dateline[i+2] + " " + timeline[i+2], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeLocal, out DateTime datetime))    
					items[i].TimeStamp = datetime;
				items[i].Name = nameline[i+2];
			}
        }




        /// <summary>
        /// Saves data to an ASCII file. Throws exception on failure.
        /// </summary>
        /// <param name="Filename">Path+name of the ASCII file to be saved.</param>
        public void Save(string Filename, bool Compressed)
        {            
            // The archive is built in memory and written to disk only after it has been disposed.
            // Disposing it writes the central directory, so copying earlier would produce an
            // incomplete ZIP.
            if (Compressed)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    // The archive is created with leaveOpen set to true so that the MemoryStream
                    // is still readable for WriteTo after the archive is disposed.
                    using (ZipArchive arch = new ZipArchive(ms, ZipArchiveMode.Create, true))
                    {
                        using (Stream stream = arch.CreateEntry("SpectrumData.spz", CompressionLevel.Optimal).Open())
                            SaveToStream(stream);
                    }
                    using (FileStream fs = new FileStream(Filename, FileMode.Create, FileAccess.Write))
                        ms.WriteTo(fs);
                }
            }
            else
            {
                using (FileStream fs = new FileStream(Filename, FileMode.Create, FileAccess.Write))
                    SaveToStream(fs);
            }

            // The filename and the modified flag are updated only after the write has completed
            // without throwing.
            filename = Filename;
            modified = false;
            DoDataChanged();
        }

        /// <summary>
        /// The order and spelling of these header keys must stay readable by Load, which
        /// lower-cases them and removes blanks. The StreamWriter disposes the stream passed in.
        /// </summary>
        private void SaveToStream(Stream stream)
        {            
            using (StreamWriter sw = new StreamWriter(stream))
            {
                sw.WriteLine("SPECTRUM DATA FILE");

                // Load compares SpectrumCount and PixelCount with the actual data and rejects the
                // file on a mismatch. They must therefore describe exactly the columns and lines
                // written below.
                sw.WriteLine("SpectrumCount:\t" + this.Count.ToString());
                sw.WriteLine("PixelCount:\t" + wavelengths.Length.ToString());
                sw.WriteLine("WavelengthUnit:\t" + wavelengths.Unit.ToAsciiString());
                sw.WriteLine("UserName:\t" + EscapeChars(this.UserName));
                sw.WriteLine("Comments:\t" + EscapeChars(this.Comments));
                sw.WriteLine("DeviceName:\t" + EscapeChars(this.DeviceName));
                sw.WriteLine("DeviceManufacturer:\t" + EscapeChars(this.DeviceManufacturer));
                sw.WriteLine("DeviceSerialNo:\t" + EscapeChars(this.DeviceSerialNo));

                sw.WriteLine();
                
                sw.Write("Name:");
                for (int i = 0; i < this.Count; i++)
                {
                    sw.Write("\t");
                    // The reserved current-spectrum name is written as "last spectrum". Load
                    // applies the same mapping, so the reserved name never comes back from a file.
                    if (items[i].Name == CurrentSpectrumName)
                        sw.Write("last spectrum");
                    else
                        sw.Write(EscapeChars(items[i].Name));      // escape all chars in here, should this go wrong..:
                }
                sw.WriteLine();
                sw.Write("Date:");
                for (int i = 0; i < this.Count; i++)
                {
                    sw.Write("\t");
                    // DateTime.MinValue marks a spectrum without a timestamp, and it is written as
                    // an empty cell. The "o" format keeps the time zone kind for the round-trip
                    // parse in Load.
                    if (items[i].TimeStamp > DateTime.MinValue)
                        sw.Write(items[i].TimeStamp.ToString("o"));
                }
                sw.WriteLine();
                sw.Write("ExposureTime:");
                for (int i = 0; i < this.Count; i++)
                {
                    sw.Write("\t");
                    // Numbers use the invariant culture because Load parses them with the
                    // invariant culture. A comma decimal separator would break those parses.
                    sw.Write(items[i].ExposureTime.ToString(CultureInfo.InvariantCulture));
                }
                sw.WriteLine();
                sw.Write("Averaging:");
                for (int i = 0; i < this.Count; i++)
                {
                    sw.Write("\t");
                    sw.Write(items[i].Averaging.ToString());
                }
                sw.WriteLine();
               
                sw.Write("IntensityUnit:");
                for (int i = 0; i < this.Count; i++)
                {
                    sw.Write("\t");
                    sw.Write(EscapeChars(items[i].IntensityUnit.ToAsciiString()));
                }
                sw.WriteLine();

                sw.Write("LoadLevel:");
                for (int i = 0; i < this.Count; i++)
                {
                    sw.Write("\t");
                    sw.Write(items[i].LoadLevel.ToString(CultureInfo.InvariantCulture));
                }
                sw.WriteLine();

                sw.Write("Temperature:");
                for (int i = 0; i < this.Count; i++)
                {
                    sw.Write("\t");
                    sw.Write(items[i].SensorTemperature.ToString(CultureInfo.InvariantCulture));
                }
                sw.WriteLine();

                sw.Write("DiagramColor:");
                for (int i = 0; i < this.Count; i++)
                {
                    sw.Write("\t");
                    // Colours are stored as Win32 colour integers, which Load reads back with
                    // ColorTranslator.FromWin32. The alpha channel does not survive the round
                    // trip.
                    sw.Write(ColorTranslator.ToWin32(items[i].Color));
                }
                sw.WriteLine();

                sw.Write("ExposureSettings:");
                for (int i = 0; i < this.Count; i++)
                {
                    sw.Write("\t");
                    sw.Write(items[i].ExposureSettings);
                }
                sw.WriteLine();

                sw.Write("AppliedProcessing:");
                for (int i = 0; i < this.Count; i++)
                {
                    sw.Write("\t");
                    sw.Write(items[i].AppliedProcessing);
                }
                sw.WriteLine();

                sw.Write("Sample:");
                for (int i = 0; i < this.Count; i++)
                {
                    sw.Write("\t");
                    sw.Write(items[i].Sample);
                }
                sw.WriteLine();


                sw.WriteLine();

           
                // The column captions are written as the last header line. Load only uses them as
                // names when no Name line was found.
                sw.Write("Wavelength");
                for (int i = 0; i < this.Count; i++)
                    sw.Write("\tSpectrum" + (i + 1).ToString());
                sw.WriteLine();                	
                for (int i = 0; i < wavelengths.Length; i++)
                {
                    // Wavelengths and values are narrowed to float on output, so precision beyond
                    // single precision is lost on a save and reload.
                    sw.Write(((float)wavelengths.Lambdas[i]).ToString(CultureInfo.InvariantCulture));
                    for (int j = 0; j < this.Count; j++)
                    {
                        sw.Write("\t");
                        sw.Write(((float)items[j].Values[i]).ToString(CultureInfo.InvariantCulture));
                    }
                    sw.WriteLine();
	
                }
            }
        }


	    /// <summary>
	    /// Embedded quotes are doubled, and strings containing CR, LF or tab are enclosed in
	    /// quotes. This lets the table reader keep them inside one cell, so a\tb is written as
	    /// "a\tb" with the quotes.
	    /// </summary>
	    private static string EscapeChars(string str)
	    {
		    // don't put quotes around because names (and strings in general) may be empty or contain blanks,
		    // so they would be collapsed into one tab in the resulting file

		    // any used quotes need to be doubled anyway
		    if (str.Contains('"'))
			    str = str.Replace("\"", "\"\"");

		    // if new lines are used, strings need to be enclosed in quotes
		    if (str.Contains('\r') || str.Contains('\n') || str.Contains('\t'))
			    str = "\"" + str + "\"";

     		return str;
	    }


        /// <summary>
        /// GetNewColor takes the first palette entry not already used by a spectrum, in the order
        /// listed here.
        /// </summary>
        public static Color[] defaultPalette = 
            {
            Color.FromArgb(0xB4, 0x0, 0x0),
            Color.FromArgb(0x0, 0x0, 0xFF),
            Color.FromArgb(0x0, 0x80, 0x0),
            Color.FromArgb(0x94, 0x0, 0x92),
            Color.FromArgb(0xD3, 0x7A, 0x0),
            Color.FromArgb(0xC8, 0xC8, 0x0),
            Color.FromArgb(0x0, 0xB3, 0x8E),
            Color.FromArgb(0x5D, 0x0, 0xB3),
            Color.FromArgb(0x7B, 0x40, 0x0),
            Color.FromArgb(0x0, 0x70, 0x50),
            Color.FromArgb(0xE3, 0x0, 0x77),
            Color.FromArgb(0x0, 0x90, 0xD3),
            Color.FromArgb(0x0, 0xB3, 0x2E),
            };


        /// <summary>
        /// Returns a new color that differs from the colors of existing spectra.
        /// </summary>
        public Color GetNewColor()
        {
            // Colours are compared by their ARGB value, so an equal colour created another way
            // still counts as used.
            for (int i = 0; i < defaultPalette.Length; i++)
            {
                Color col = defaultPalette[i];
                int j;
                for (j = 0; j < items.Count; j++)
                    if (items[j].Color.ToArgb() == col.ToArgb())
                        break;
                if (j == items.Count)
                    return col;
            }

            // If the default palette is exhaused, return random colors (but make sure they are not too light):
            Color c;
            // rnd.Next(255) yields 0 to 254 per channel. Candidates are drawn again only while all
            // three channels are above 200, which keeps very light colours off a light background.
            // Random colours may repeat.
            do
            {
                c = Color.FromArgb(rnd.Next(255), rnd.Next(255), rnd.Next(255));
            }
            while (c.R > 200 && c.G > 200 && c.B > 200);

            return c;
        }

        /// <summary>
        /// Checks if some problem needs to be resolved before the specified spectrum can be added.
        /// </summary>
        public WavelengthMerging CheckWavelengthsBeforeAddingSpectrum(Wavelengths NewWavelengths)
        {
            // A null axis for the new spectrum means it takes the collection's axis. If the
            // collection has none either, there is nothing to use and an exception is thrown.
            if (NewWavelengths == null)
            {
                if (wavelengths == null)
                    throw new ArgumentException("No wavelengths specified.");
                return WavelengthMerging.UseOldWavelengthsForBoth;
            }

            if (wavelengths == null)
                return WavelengthMerging.UseNewWavelengthsForBoth;

            // && binds tighter than ||, so this reads as empty, or holding only the current
            // spectrum. In both cases the new axis can replace the old one without affecting
            // stored data.
            if (Count == 0 || Count == 1 && LastSpectrumIsCurrent)  // automatically use wavelengths of new spectrum when collection contains no spectra yet
                return WavelengthMerging.UseNewWavelengthsForBoth;

            // The same axis instance needs no merging.
            if (NewWavelengths == wavelengths)
                return WavelengthMerging.UseNewWavelengthsForBoth;

            if (NewWavelengths.Unit != wavelengths.Unit)
                return WavelengthMerging.NeedToMatchUnits;

            // whatever we do now, this causes the spectrum to be updated so that the lengths match.
            if (wavelengths.Length == NewWavelengths.Length)  // special case no problem: actually both wavelength arrays should be the same, but checking it may be a bit heavy
                return WavelengthMerging.UseOldWavelengthsForBoth | WavelengthMerging.UseNewWavelengthsForBoth | WavelengthMerging.UseOldWavelengthsInterpolateNew | WavelengthMerging.UseNewWavelengthsInterpolateOld;

            // general case
            return WavelengthMerging.UseOldWavelengthsInterpolateNew | WavelengthMerging.UseNewWavelengthsInterpolateOld;
        }

        /// <summary>
        /// Merges the wavelengths of the given spectrum with the wavelengths of this collection.
        /// </summary>
        /// <param name="wm">As returned by CheckWavelengthsBeforeAddingSpectrum</param>
        /// <param name="newsp">Spectrum to merge*</param>
        /// <returns>A command that can be used with Do(command), or null if the action does not need to be undoable.</returns>
        public SpectrumCmd MergeWavelengths(WavelengthMerging wm, Spectrum newsp)
        {
            return MergeWavelengths(wm, new Spectrum[] { newsp });
        }


        /// <summary>
        /// Merges the wavelengths of the given array of spectra with the wavelengths of this collection.
        /// </summary>
        /// <param name="wm">As returned by CheckWavelengthsBeforeAdding*...*</param>
        /// <param name="newsp">Spectra to merge</param>
        /// <returns>A command that can be used with Do(command), or null if the action does not need to be undoable.</returns>
        public SpectrumCmd MergeWavelengths(WavelengthMerging wm, Spectrum[] newsp)
        {
            // The first spectrum's axis is taken for all of them. The array must not be empty, and
            // all its spectra are expected to share that axis.
            Wavelengths newWavelengths = newsp[0].Wavelengths;            // all spectra need to have the same wavelengths

            // An empty collection simply takes the new axis. The returned command still has to be
            // run through Do.
            if (this.Count == 0)
                return new ChangeWavelengthsCmd(newWavelengths, false, this);

            // The switch matches exact values. A combined flag value, or
            // UseNewWavelengthsInterpolateOld, falls to default and interpolates the existing
            // spectra onto the new axis.
            switch (wm)
            {
                // Equal pixel counts are required because the new spectra keep their values and
                // are only given the collection's axis. No command is returned, since the
                // collection itself does not change.
                case WavelengthMerging.UseOldWavelengthsForBoth:
                    if (this.Wavelengths.Length != newWavelengths.Length)
                        throw new Exception("Cannot assign wavelengths due to different number of pixels.");
                    foreach (Spectrum sp in newsp)
                        sp.Wavelengths = this.Wavelengths;
                    return null;
                case WavelengthMerging.UseNewWavelengthsForBoth:
                    return new ChangeWavelengthsCmd(newWavelengths, false, this);
                case WavelengthMerging.UseOldWavelengthsInterpolateNew:
                    // The new spectra are resampled from their own axis onto the collection's
                    // axis, which leaves the collection unchanged and needs no undo command.
                    Interpolation ip = new Interpolation(newWavelengths.Lambdas, wavelengths.Lambdas);
                    foreach (Spectrum sp in newsp)
                    {
                        sp.Wavelengths = this.Wavelengths;
                        sp.Values = ip.Interpolate(sp.Values);
                    }
                    return null;
                default:
                    return new ChangeWavelengthsCmd(newWavelengths, true, this);
            }
        }
}
}
