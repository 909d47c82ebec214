/*
 * Keeps script commands in three groups, Startup, Drawings and Close, chosen by each command's
 * CommandType and ordered inside a group by a 1-based ExecuteOrder. All commands sit in one
 * CollectionBase list, and the group properties build new sorted ObservableCollection snapshots
 * from it on every read. The Move methods rewrite ExecuteOrder, and sometimes CommandType, on the
 * shared command objects, so a change shows up in the next snapshot rather than in one already
 * taken. Add, Insert and Load subscribe to each command's OnLispCommandsFound and relay it through
 * this collection's own event, and Save and Load go through XMLSerializer.
 */
namespace BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration
{   
    using System;
    using System.Linq;
    using System.Windows;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Xml.Serialization;
	
    using BrasaTro.TalsaVio.Controls.ScriptEditor.Events;
    using BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration;
    using BrasaTro.TalsaVio.Controls.ScriptEditor.Configuration.Serialization;

    /// <summary>
    /// CollectionBase supplies the inner List and Count. Implementing
    /// IEnumerable&lt;ScriptCommand&gt; lets the group properties run LINQ queries directly over
    /// this collection. CollectionBase also rejects null items, so every element is a ScriptCommand
    /// instance.
    /// </summary>
    [Serializable]
    public class ScriptCommands : CollectionBase, INotifyPropertyChanged, IEnumerable<ScriptCommand>
    {
        #region Event Declarations

        /// <summary>
        /// Raised only through OnPropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised by all three Add overloads. Insert and Load add commands without raising it.
        /// </summary>
        public event ScriptOperationEventHandler OnCommandAdded;
        
        /// <summary>
        /// Raised once per command by RemoveAll and once by Remove after a successful removal.
        /// </summary>
        public event ScriptOperationEventHandler OnCommandRemoved;
        
        /// <summary>
        /// Raised once by ClearCommands(CommandType) after its removals, even when nothing matched.
        /// </summary>
        public event ScriptOperationEventHandler OnCommandsCleared;
        
        public event ScriptOperationEventHandler OnCommandEdited;
        
        /// <summary>
        /// Raised by the four Move methods, except when they return early, and by Insert.
        /// </summary>
        public event ScriptOperationEventHandler OnCommandOrderChanged;

        /// <summary>
        /// Raised once after Load has appended every command it read.
        /// </summary>
        public event ScriptOperationEventHandler OnCommandsLoaded;

        /// <summary>
        /// Relays OnLispCommandsFound from any command this collection has subscribed to.
        /// </summary>
        public event ScriptOperationEventHandler OnLispCommandsFound;

        #endregion

        public ScriptCommands()
            : base()
        {
        }

        /// <summary>
        /// Counts only Drawings commands. Reading DrawingCommands never adds defaults, so unlike
        /// StartupCommands this check has no side effects.
        /// </summary>
        public bool HasItems { get { return DrawingCommands.Count > 0; } }

        
        /// <summary>
        /// [XmlIgnore] keeps XmlSerializer from writing this derived view, because the commands
        /// themselves are the collection's items.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<ScriptCommand> StartupCommands
        {
            // Reading this property can change the collection: an empty Startup group is filled
            // with two default commands before the snapshot is returned.
            get
            {
                IEnumerable<ScriptCommand> _ScriptCommands;
                ObservableCollection<ScriptCommand> _ObserversCollection=null;
                ScriptCommand _Operation;

                try
                {
                    // The query is deferred and runs when Count() is called. OrderBy is stable, so
                    // commands with equal ExecuteOrder keep their list order.
                    _ScriptCommands = from _Command in this
                                      where _Command.CommandType == CommandType.Startup
                                      orderby _Command.ExecuteOrder
                                      select _Command;
                    // An empty group is signalled by throwing NullReferenceException, which sends
                    // control to the catch block that adds the defaults.
                    if (_ScriptCommands.Count() == 0)
                    {
                        throw new NullReferenceException();                        
                    }
                    _ObserversCollection = new ObservableCollection<ScriptCommand>(_ScriptCommands);
                    
                }
                catch(NullReferenceException ex)
                {
                    System.Console.WriteLine(ex.Message);
                    // The two defaults get ExecuteOrder 1 and 2. Each goes through
                    // Add(ScriptCommand), so it is appended, subscribed, and raises
                    // OnCommandAdded, which means a single read can fire that event twice.
                    _Operation = new ScriptCommand();
                    _Operation.CommandType = CommandType.Startup;
                    _Operation.Command = "(setvar \"cmdecho\" 0)";
                    _Operation.ExecuteOrder = 1;
                    Add(_Operation);
                    
                    _Operation = new ScriptCommand();
                    _Operation.CommandType = CommandType.Startup;
                    _Operation.Command = "(command \"_.undo\" \"_be\")";
                    _Operation.ExecuteOrder = 2;
                    Add(_Operation);
                    
                    // The group is queried again after seeding so that the returned snapshot
                    // contains the two new commands.
                    _ObserversCollection = new ObservableCollection<ScriptCommand>(from _Command in this
                                                                                   where _Command.CommandType == CommandType.Startup
                                                                                   orderby _Command.ExecuteOrder
                                                                                   select _Command);
                }

                // Each read returns a new collection. Adding or removing items in it does not
                // change this list, but setting properties on its items does, because they are the
                // same objects.
                return _ObserversCollection;
            }
            
        }

        [XmlIgnore]
        public ObservableCollection<ScriptCommand> CloseCommands
        {
            // Same pattern as StartupCommands. An empty Close group is filled with two defaults at
            // orders 1 and 2, and reading this property can raise OnCommandAdded twice.
            get
            {
                IEnumerable<ScriptCommand> _ScriptCommands;
                ObservableCollection<ScriptCommand> _ObserversCollection = null;
                ScriptCommand _Operation;

                try
                {
                    _ScriptCommands = from _Command in this                                      
                                      where _Command.CommandType == CommandType.Close
                                      orderby _Command.ExecuteOrder
                                      select _Command;
                    // Emptiness is signalled by throwing into the catch below, as in
                    // StartupCommands.
                    if (_ScriptCommands.Count() == 0)
                    {
                        throw new NullReferenceException();
                    }
                    _ObserversCollection = new ObservableCollection<ScriptCommand>(_ScriptCommands);
                }
                catch (NullReferenceException)
                {
                    _Operation = new ScriptCommand();
                    _Operation.CommandType = CommandType.Close;
                    _Operation.Command = "(setvar \"cmdecho\" 1)";
                    _Operation.ExecuteOrder = 1;
                    Add(_Operation);

                    _Operation = new ScriptCommand();
                    _Operation.CommandType = CommandType.Close;
                    _Operation.Command = "(command \"_.undo\" \"_e\")";
                    _Operation.ExecuteOrder = 2;
                    Add(_Operation);

                    _ObserversCollection = new ObservableCollection<ScriptCommand>(from _Command in this
                                                                                   where _Command.CommandType == CommandType.Close
                                                                                   orderby _Command.ExecuteOrder
                                                                                   select _Command);
                }
                // A new snapshot on every read. Only changes made to the items themselves carry
                // back into the list.
                return _ObserversCollection;
            }
            
        }

        [XmlIgnore]
        public ObservableCollection<ScriptCommand> DrawingCommands
        {
            // Unlike the other two groups, an empty Drawings group gives back an empty collection
            // and nothing is added.
            get
            {
                IEnumerable<ScriptCommand> _ScriptCommands;
                ObservableCollection<ScriptCommand> _ObserversCollection = null;
                
                try
                {
                    _ScriptCommands = from _Command in this
                                      where _Command.CommandType == CommandType.Drawings
                                      orderby _Command.ExecuteOrder
                                      select _Command;
                    if (_ScriptCommands.Count() == 0)
                    {
                        _ObserversCollection = new ObservableCollection<ScriptCommand>();
                    }
                    else
                    {
                        _ObserversCollection = new ObservableCollection<ScriptCommand>(_ScriptCommands);
                    }
                }
                catch (NullReferenceException)
                {
                    // A NullReferenceException raised while querying makes this property return
                    // null instead of a collection.
                    _ObserversCollection = null;
                }                
                return _ObserversCollection;
            
            }
            
        }

        /// <summary>
        /// The command is appended at the end of the list. _ExecuteOrder is only stored on the new
        /// command, so placing it inside its group relies on the order number. No check is made for
        /// an order number already used in the group.
        /// </summary>
        public void Add(string sCommand, CommandType _CommandType, Int32 _ExecuteOrder)
        {
            ScriptCommand _NewObject;
            ScriptOperationEventArgs objEventArgs;
            _NewObject = new ScriptCommand();
            _NewObject.Command = sCommand;
            _NewObject.CommandType = _CommandType;
            _NewObject.ExecuteOrder = _ExecuteOrder;
            Int32 _DataIndex = List.Add(_NewObject);
            // The subscription is made after List.Add, so a command is only relayed once it is in
            // the list.
            _NewObject.OnLispCommandsFound += new ScriptOperationEventHandler(_NewObject_OnLispCommandsFound);

            if (OnCommandAdded != null)
            {
                objEventArgs = new ScriptOperationEventArgs();
                // Always true here, since the list holds at least the command just added.
                objEventArgs.ScriptIsReady = this.Count > 0;
                objEventArgs.DataObject = _NewObject;
                objEventArgs.CommandType = _NewObject.CommandType;
                OnCommandAdded(this, objEventArgs);
            }
        }

        /// <summary>
        /// Here _ExecuteOrder is used as the list index for Insert and is never written to the
        /// command's ExecuteOrder. CollectionBase throws ArgumentOutOfRangeException when the index
        /// is below 0 or above Count. Grouped order still comes only from each command's own
        /// ExecuteOrder.
        /// </summary>
        public void Add(ScriptCommand _NewObject,Int32 _ExecuteOrder)
        {
            ScriptOperationEventArgs objEventArgs;
            List.Insert(_ExecuteOrder, _NewObject);
            _NewObject.OnLispCommandsFound += new ScriptOperationEventHandler(_NewObject_OnLispCommandsFound);
            if (OnCommandAdded != null)
            {
                objEventArgs = new ScriptOperationEventArgs();
                objEventArgs.ScriptIsReady = this.Count > 0;
                objEventArgs.DataObject = _NewObject;
                objEventArgs.CommandType = _NewObject.CommandType;
                
                OnCommandAdded(this, objEventArgs);
            }            
        }
        
        /// <summary>
        /// Appends without touching ExecuteOrder. Adding the same instance twice puts it in the
        /// list twice and subscribes twice, so each OnLispCommandsFound from it is relayed twice.
        /// </summary>
        public void Add(ScriptCommand _NewObject)
        {
            ScriptOperationEventArgs objEventArgs;
            Int32 _DataIndex = List.Add(_NewObject);
            _NewObject.OnLispCommandsFound += new ScriptOperationEventHandler(_NewObject_OnLispCommandsFound);
            if (OnCommandAdded != null)
            {
                objEventArgs = new ScriptOperationEventArgs();
                objEventArgs.ScriptIsReady = this.Count > 0;
                objEventArgs.DataObject = _NewObject;
                objEventArgs.CommandType = _NewObject.CommandType;

                OnCommandAdded(this, objEventArgs);
            }            
        }

        /// <summary>
        /// Builds new event args that carry only DataObject. The original sender, the command, is
        /// passed on rather than this collection, and the other fields of e are dropped.
        /// </summary>
        void _NewObject_OnLispCommandsFound(object sender, ScriptOperationEventArgs e)
        {
            ScriptOperationEventArgs objEventArgs;
            if (OnLispCommandsFound != null)
            {
                objEventArgs = new ScriptOperationEventArgs();
                objEventArgs.DataObject = e.DataObject;
                OnLispCommandsFound(sender, objEventArgs);
            }
        }
        
        /// <summary>
        /// Removes commands one at a time, raising OnCommandRemoved for each. ScriptIsReady reports
        /// whether commands remain, so it is false only on the last event. Unlike Remove, this
        /// method leaves each command's OnLispCommandsFound subscription in place.
        /// </summary>
        public void RemoveAll()
        {
            Array _Commands;
            IEnumerator _CommandsEnumerator;
            ScriptCommand _Command;

            ScriptOperationEventArgs objEventArgs;
            try
            {
                // The list is copied into an array first, so removing from List does not break the
                // enumeration that is driving the loop.
                _Commands = Array.CreateInstance(typeof(ScriptCommand), List.Count);
                List.CopyTo(_Commands, 0);
                _CommandsEnumerator = _Commands.GetEnumerator();
                while (_CommandsEnumerator.MoveNext())
                {
                    _Command = (ScriptCommand)_CommandsEnumerator.Current;
                    List.Remove(_Command);
                    if (OnCommandRemoved != null)
                    {
                        objEventArgs = new ScriptOperationEventArgs();
                        objEventArgs.ScriptIsReady = this.Count > 0;
                        objEventArgs.DataObject = _Command;
                        OnCommandRemoved(this, objEventArgs);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// CollectionBase throws ArgumentException when the command is not in the list. That
        /// exception is caught below, so nothing is unsubscribed and no event is raised.
        /// </summary>
        public void Remove(ScriptCommand _RemObject)
        {
            ScriptOperationEventArgs objEventArgs;
            try
            {               
                List.Remove(_RemObject);
                // Removal with a new delegate instance works because delegates compare equal when
                // they have the same target and method.
                _RemObject.OnLispCommandsFound -= new ScriptOperationEventHandler(_NewObject_OnLispCommandsFound);
                if (OnCommandRemoved != null)
                {
                    objEventArgs = new ScriptOperationEventArgs();
                    objEventArgs.ScriptIsReady = this.Count > 0;
                    objEventArgs.DataObject = _RemObject;
                    OnCommandRemoved(this, objEventArgs);
                }
            }
            catch(Exception ex)
            {
                System.Console.Write(ex.Message);
            }
        }

        /// <summary>
        /// Indexes raw list order, not ExecuteOrder or group. Out-of-range indexes throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public ScriptCommand this[Int32 iIndex]
        {
            get
            {
                return (ScriptCommand)List[iIndex];
            }            
        }

        /// <summary>
        /// A linear scan that returns the first command in list order whose Value equals sValue, or
        /// null when none does.
        /// </summary>
        public ScriptCommand this[String sValue]
        {
            get
            {
                Int32 iCount;
                ScriptCommand _Command;
                for (iCount = 0; iCount < List.Count; iCount++)
                {
                    _Command = (ScriptCommand)List[iCount];
                    if (_Command.Value == sValue)
                    {
                        return _Command;
                    }                    
                }
                return null;
            }
        }
        /// <summary>
        /// Moves a command to the first place in its group. A command that is already first in
        /// Drawings or Close is instead moved to the end of the previous group. iItemIndex is not
        /// read.
        /// </summary>
        public void MoveToTop(ScriptCommand SelectedOperation, Int32 iItemIndex)
        {
            ItemMoveType _ItemMoveType=ItemMoveType.None;
            ObservableCollection<ScriptCommand> _ObserversCollection;
            Boolean _bTop=true;
            CommandType _CommandType;
            Int32 _iCounter;
            ScriptOperationEventArgs objEventArgs;

            _ItemMoveType = ItemMoveType.MoveToTop;
            _bTop = true;

            try
            {
                _CommandType = SelectedOperation.CommandType;

                switch (_CommandType)
                {
                    case CommandType.Drawings:
                        // Overwritten in both branches below.
                        _ObserversCollection = DrawingCommands;
                        if (SelectedOperation.ExecuteOrder == 1)
                        {
                            // Read before CommandType changes, so the count leaves out the moving
                            // command. If Startup is empty, this read seeds the two defaults, and
                            // the moved command then gets order 3.
                            _ObserversCollection = StartupCommands;
                            _ItemMoveType = ItemMoveType.MoveToStart;

                            SelectedOperation.CommandType = CommandType.Startup;
                            SelectedOperation.ExecuteOrder = _ObserversCollection.Count + 1;


                            _iCounter=1;
                            // Read after the type change. Drawings at orders 1, 2, 3, with the
                            // first moved away, become 1, 2.
                            foreach (ScriptCommand _Command in DrawingCommands)
                            {
                                _Command.ExecuteOrder = _iCounter++;
                            }
                            
                        }
                        else
                        {
                            _ObserversCollection = DrawingCommands;
                        }                            
                        break;                        
                    // Close order 1 moves into Drawings at Count + 1, the bottom of that group,
                    // and the remaining Close commands are renumbered from 1.
                    case CommandType.Close:
                        if (SelectedOperation.ExecuteOrder == 1)
                        {
                            _ItemMoveType = ItemMoveType.MoveToDrawings;
                            _ObserversCollection = DrawingCommands;
                            
                            SelectedOperation.CommandType = CommandType.Drawings;
                            SelectedOperation.ExecuteOrder = _ObserversCollection.Count + 1;

                            _iCounter = 1;
                            foreach (ScriptCommand _Command in CloseCommands)
                            {
                                _Command.ExecuteOrder = _iCounter++;
                            }
                        }
                        else
                        {
                            _ObserversCollection = CloseCommands;
                        }
                        break;                        
                    case CommandType.Startup:
                        _ObserversCollection = StartupCommands;
                        if (SelectedOperation.ExecuteOrder == 1)
                        {
                            _ItemMoveType = ItemMoveType.None;
                            // This return skips the event block after the try, so no
                            // OnCommandOrderChanged is raised. The same holds for the default
                            // case.
                            return;
                        }
                        break;
                    default:
                        return;
                }
                if (_ItemMoveType == ItemMoveType.MoveToTop)
                {
                    // Walks the sorted snapshot. Every command before the selected one moves down
                    // by 1, the selected one becomes 1, and commands after it keep their numbers.
                    // Example: A1 B2 C3 D4 with C selected gives A2 B3 C1 D4.
                    foreach (ScriptCommand _Command in _ObserversCollection)
                    {
                        if (_Command.Equals(SelectedOperation))
                        {
                            _Command.ExecuteOrder = 1;
                            _bTop = false;
                        }
                        else
                        {
                            if (_bTop)
                            {
                                _Command.ExecuteOrder = _Command.ExecuteOrder + 1;
                            }
                        }
                    }
                }                    
            }
            catch (Exception ex)
            {
                // After a caught exception the event below still fires, with whatever move type
                // had been set.
                System.Console.WriteLine(ex.Message);
            }

            if (OnCommandOrderChanged != null)
            {
                objEventArgs = new ScriptOperationEventArgs();
                // ItemIndex is always 0 for this move.
                objEventArgs.ItemIndex = 0;
                objEventArgs.ItemMoveType = _ItemMoveType;
                objEventArgs.DataObject = SelectedOperation;
                OnCommandOrderChanged(this, objEventArgs);
            }
        }

        /// <summary>
        /// Swaps the command with the one just above it in its group. At order 1 of Drawings or
        /// Close it moves to the end of the previous group instead, as in MoveToTop. iItemIndex is
        /// not read.
        /// </summary>
        public void MoveUp(ScriptCommand SelectedOperation, Int32 iItemIndex)
        {
            ItemMoveType _ItemMoveType=ItemMoveType.None;
            ObservableCollection<ScriptCommand> _ObserversCollection;
            ScriptCommand _ScriptCommand;

            CommandType _CommandType;
            Int32 _iCounter;
            ScriptOperationEventArgs objEventArgs;

            _ItemMoveType = ItemMoveType.MoveUp;
            // A placeholder that is not in the list. It stands in for the previous command until
            // the loop has seen one.
            _ScriptCommand = new ScriptCommand();
            try
            {
                _CommandType = SelectedOperation.CommandType;

                switch (_CommandType)
                {
                    case CommandType.Drawings:
                        if (SelectedOperation.ExecuteOrder == 1)
                        {
                            // Read before the type change. An empty Startup group is seeded with
                            // two defaults here, which places the moved command at 3.
                            _ObserversCollection = StartupCommands;
                            _ItemMoveType = ItemMoveType.MoveToStart;
                            SelectedOperation.CommandType = CommandType.Startup;
                            SelectedOperation.ExecuteOrder = _ObserversCollection.Count + 1;
                            _iCounter=1;
                            foreach (ScriptCommand _Command in DrawingCommands)
                            {
                                _Command.ExecuteOrder = _iCounter++;
                            }
                        }
                        else
                        {
                            _ObserversCollection = DrawingCommands;
                        }
                        break;
                    case CommandType.Close:
                        if (SelectedOperation.ExecuteOrder == 1)
                        {
                            _ObserversCollection = DrawingCommands;
                            _ItemMoveType = ItemMoveType.MoveToDrawings;
                            SelectedOperation.CommandType = CommandType.Drawings;
                            SelectedOperation.ExecuteOrder = _ObserversCollection.Count + 1;

                            _iCounter = 1;
                            // Read after CommandType changed, so the moved command is excluded and
                            // the remaining Close commands are renumbered 1..n with no gap.
                            foreach (ScriptCommand _Command in CloseCommands)
                            {
                                _Command.ExecuteOrder = _iCounter++;
                            }
                        }
                        else
                        {
                            _ObserversCollection = CloseCommands;
                        }
                        break;
                    case CommandType.Startup:
                        _ObserversCollection = StartupCommands;
                        if (SelectedOperation.ExecuteOrder == 1)
                        {
                            _ItemMoveType = ItemMoveType.None;
                            // Returns without raising OnCommandOrderChanged.
                            return;
                        }
                        break;
                    default:
                        return;
                }
                if (_ItemMoveType == ItemMoveType.MoveUp)
                {
                    // _ScriptCommand tracks the command before the selected one in sorted order.
                    // Example: A1 B2 C3 with C selected gives C2 B3. If the selected command is
                    // first in the snapshot but its order is not 1, the increment lands on the
                    // placeholder, and only the selected command changes.
                    foreach (ScriptCommand _Command in _ObserversCollection)
                    {
                        if (_Command.Equals(SelectedOperation))
                        {
                            _Command.ExecuteOrder = _Command.ExecuteOrder - 1;                                
                            _ScriptCommand.ExecuteOrder = _ScriptCommand.ExecuteOrder + 1;
                            break;
                        }
                        else
                        { 
                            _ScriptCommand = _Command; 
                        }
                    }
                }
            }
            catch { }

            if (OnCommandOrderChanged != null)
            {
                objEventArgs = new ScriptOperationEventArgs();
                objEventArgs.ItemIndex = 0;
                objEventArgs.ItemMoveType = _ItemMoveType;
                objEventArgs.DataObject = SelectedOperation;
                OnCommandOrderChanged(this, objEventArgs);
            }    
        }
        
        /// <summary>
        /// Swaps the command with the one just below it in its group. A command that is last in
        /// Drawings or Startup moves to order 1 of the next group, and the last Close command stays
        /// where it is. iItemIndex is not read.
        /// </summary>
        public void MoveDown(ScriptCommand SelectedOperation, Int32 iItemIndex)
        {
            ItemMoveType _ItemMoveType=ItemMoveType.None;

            Int32 _iCounter=0;
            ObservableCollection<ScriptCommand> _ObserversCollection;
            ScriptCommand _ScriptCommand = new ScriptCommand();
            Boolean _bPass = false;
            CommandType _CommandType;
            
            ScriptOperationEventArgs objEventArgs;

            _ItemMoveType = ItemMoveType.MoveDown;
            _iCounter = 0;
            try
            {
                _CommandType = SelectedOperation.CommandType;
                switch (_CommandType)
                {
                    case CommandType.Drawings:
                        // The last position is recognized as ExecuteOrder equal to the group
                        // count, so it assumes the group is numbered 1..n without gaps.
                        _iCounter = DrawingCommands.Count;
                        if (SelectedOperation.ExecuteOrder == _iCounter)
                        {
                            _ItemMoveType = ItemMoveType.MoveToClose;
                            SelectedOperation.CommandType = CommandType.Close;
                            SelectedOperation.ExecuteOrder = 1;
                            // Read after the type change, so this snapshot already includes the
                            // moved command. That is why the shift loop below skips it by Equals.
                            _ObserversCollection = CloseCommands;

                            _iCounter = 1;
                            // Renumbers the Drawings commands that are left. Example: D1 D2 D3
                            // with D3 moved gives D1 D2 unchanged, and gaps elsewhere are closed.
                            foreach (ScriptCommand _Command in DrawingCommands)
                            {
                                _Command.ExecuteOrder = _iCounter++;
                            }
                        }
                        else
                        {
                            _ObserversCollection = DrawingCommands;
                        }
                        break;
                    case CommandType.Close:
                        _iCounter = CloseCommands.Count;
                        if (SelectedOperation.ExecuteOrder == _iCounter)
                        {
                            _ItemMoveType = ItemMoveType.None;
                            // Returns without an event, because Close has no following group.
                            return;
                        }
                        else
                        {
                            _ObserversCollection = CloseCommands;
                        }
                        break;
                    case CommandType.Startup:
                        _iCounter = StartupCommands.Count;
                        if (SelectedOperation.ExecuteOrder == _iCounter)
                        {
                            _ItemMoveType = ItemMoveType.MoveToDrawings;
                            SelectedOperation.CommandType = CommandType.Drawings;
                            SelectedOperation.ExecuteOrder = 1;
                            // Drawings is never seeded, so an empty Drawings group simply receives
                            // the command at order 1.
                            _ObserversCollection = DrawingCommands;

                            _iCounter = 1;
                            foreach (ScriptCommand _Command in StartupCommands)
                            {
                                _Command.ExecuteOrder = _iCounter++;
                            }
                        }
                        else
                        {
                            _ObserversCollection = StartupCommands;
                        }
                        break;
                    default:
                        return;
                }

                if (_ItemMoveType == ItemMoveType.MoveDown)
                {
                    // Example: A1 B2 C3 with A selected gives A2 B1. The break stops after the one
                    // neighbour is adjusted.
                    foreach (ScriptCommand _Command in _ObserversCollection)
                    {
                        if (_Command.Equals(SelectedOperation))
                        {
                            _Command.ExecuteOrder = _Command.ExecuteOrder + 1;
                            _bPass = true;
                        }
                        else if (_bPass)
                        {
                            _Command.ExecuteOrder = _Command.ExecuteOrder - 1;
                            break;
                        }
                    }
                }
                else
                {
                    // Makes room at order 1 in the target group. Example: Close C1 C2 plus the
                    // arriving command gives C2 C3 and the new command at 1.
                    foreach (ScriptCommand _Command in _ObserversCollection)
                    {
                        if (!_Command.Equals(SelectedOperation))
                        {
                            _Command.ExecuteOrder = _Command.ExecuteOrder + 1;
                        }
                    }
                }
            }
            catch {}

            if (OnCommandOrderChanged != null)
            {
                objEventArgs = new ScriptOperationEventArgs();
                objEventArgs.ItemIndex = 0;
                objEventArgs.ItemMoveType = _ItemMoveType;
                objEventArgs.DataObject = SelectedOperation;
                OnCommandOrderChanged(this, objEventArgs);
            }    
        }

        /// <summary>
        /// Moves a command to the last place in its group. A command already last in Drawings or
        /// Startup moves to order 1 of the next group, and the last Close command stays put.
        /// iItemIndex is not read.
        /// </summary>
        public void MoveToBottom(ScriptCommand SelectedOperation, Int32 iItemIndex)
        {
            ItemMoveType _ItemMoveType=ItemMoveType.None;
            
            Int32 _iCounter=0;
            ObservableCollection<ScriptCommand> _ObserversCollection;
            Boolean _bPass = false;
            CommandType _CommandType;
            ScriptOperationEventArgs objEventArgs;

            _ItemMoveType = ItemMoveType.MoveToBottom;
            
            _bPass = false;
            _iCounter = 0;
            try
            {
                _CommandType = SelectedOperation.CommandType;
                switch (_CommandType)
                {
                    case CommandType.Drawings:
                        _iCounter = DrawingCommands.Count;
                        // Same boundary test as MoveDown: being last means ExecuteOrder equals the
                        // group count.
                        if (SelectedOperation.ExecuteOrder == _iCounter)
                        {
                            _ItemMoveType = ItemMoveType.MoveToClose;
                            SelectedOperation.CommandType = CommandType.Close;
                            SelectedOperation.ExecuteOrder = 1;
                            _ObserversCollection = CloseCommands;

                            _iCounter = 1;
                            foreach (ScriptCommand _Command in DrawingCommands)
                            {
                                _Command.ExecuteOrder = _iCounter++;
                            }
                        }
                        else
                        { 
                            _ObserversCollection = DrawingCommands; 
                        }
                        break;
                    case CommandType.Close:
                        _iCounter = CloseCommands.Count;
                        if (SelectedOperation.ExecuteOrder == _iCounter)
                        {
                            _ItemMoveType = ItemMoveType.None;
                            return;
                        }
                        else
                        { 
                            _ObserversCollection = CloseCommands; 
                        }
                        break;
                    case CommandType.Startup:
                        _iCounter = StartupCommands.Count;
                        if (SelectedOperation.ExecuteOrder == _iCounter)
                        {
                            _ItemMoveType = ItemMoveType.MoveToDrawings;
                            SelectedOperation.CommandType = CommandType.Drawings;
                            SelectedOperation.ExecuteOrder = 1;
                            _ObserversCollection = DrawingCommands;

                            _iCounter = 1;
                            foreach (ScriptCommand _Command in StartupCommands)
                            {
                                _Command.ExecuteOrder = _iCounter++;
                            }
                        }
                        else
                        {
                            _ObserversCollection = StartupCommands;
                        }
                        break;
                    default:
                        return;
                }

                if (_ItemMoveType == ItemMoveType.MoveToBottom)
                {
                    // The selected command takes Count, and every command after it moves up by 1.
                    // Example: A1 B2 C3 D4 with B selected gives B4 C2 D3 and leaves A1.
                    foreach (ScriptCommand _Command in _ObserversCollection)
                    {
                        if (_Command.Equals(SelectedOperation))
                        {
                            _Command.ExecuteOrder = _ObserversCollection.Count;
                            _bPass = true;
                        }
                        else if (_bPass)
                        {
                            _Command.ExecuteOrder = _Command.ExecuteOrder - 1;
                        }
                    }
                }
                else
                {
                    // Shifts every other command in the target group down by one, freeing order 1
                    // for the command that arrives.
                    foreach (ScriptCommand _Command in _ObserversCollection)
                    {
                        if (!(_Command.Equals(SelectedOperation)))
                        {
                            _Command.ExecuteOrder = _Command.ExecuteOrder + 1;
                        }
                    }
                }
            }
            catch {}

            if (OnCommandOrderChanged != null)
            {
                objEventArgs = new ScriptOperationEventArgs();
                // ItemIndex depends on the path through the method. Within a group, _iCounter
                // holds the group size, so 4 commands give 6. After a move into another group, it
                // holds one more than the number of commands renumbered in the old group. If an
                // exception came before the switch, it holds 0, which gives 2.
                objEventArgs.ItemIndex = _iCounter + 2;
                objEventArgs.ItemMoveType = _ItemMoveType;
                objEventArgs.DataObject = SelectedOperation;
                OnCommandOrderChanged(this, objEventArgs);
            }
        }

        /// <summary>
        /// Places the command at a raw list position from 0 to Count, which CollectionBase checks.
        /// ExecuteOrder is left alone, so its place in its group is unchanged.
        /// </summary>
        public void Insert(ScriptCommand SelectedOperation, Int32 iPosition)
        {
            ScriptOperationEventArgs objEventArgs;

            List.Insert(iPosition, SelectedOperation);
            SelectedOperation.OnLispCommandsFound += new ScriptOperationEventHandler(_NewObject_OnLispCommandsFound);

            // Raises OnCommandOrderChanged rather than OnCommandAdded. ItemIndex is the last list
            // index, not iPosition.
            if (OnCommandOrderChanged != null)
            {
                objEventArgs = new ScriptOperationEventArgs();
                objEventArgs.ItemIndex = List.Count - 1;
                OnCommandOrderChanged(this, objEventArgs);
            }
        }

        /// <summary>
        /// The collection is passed to XMLSerializer as a whole.
        /// </summary>
        public void Save(String sFileName)
        {
            XMLSerializer.Save(this, sFileName, false);
        }

        /// <summary>
        /// The current commands are cleared before the file is read, with no OnCommandRemoved or
        /// OnCommandsCleared. If both read attempts fail, the list stays empty and the error is
        /// written to the console and thrown to the caller.
        /// </summary>
        public void Load(String sFileName)
        {
            Int32 _iCount;
            ScriptCommands _Commands;
            ScriptOperationEventArgs objEventArgs;

            try
            {
                // Counts before and after clearing are written to the console, and the second is
                // always 0.
                _iCount = List.Count;
                System.Console.WriteLine(_iCount.ToString());
                List.Clear();
                _iCount = List.Count;
                System.Console.WriteLine(_iCount.ToString());
                try
                {
                    // The first attempt reads the file with XMLSerializer's default format. A
                    // failure anywhere in this block, including while appending, falls through to
                    // the second attempt.
                    _Commands = (ScriptCommands)XMLSerializer.Open(sFileName);
                    _iCount = _Commands.List.Count;
                    System.Console.WriteLine(_iCount.ToString());
                    foreach (ScriptCommand _Command in _Commands)
                    {
                        System.Console.WriteLine(_Command.Command);
                        // Loaded commands are appended and subscribed directly, so no
                        // OnCommandAdded fires for them.
                        Int32 _Index = List.Add(_Command);
                        _Command.OnLispCommandsFound += new ScriptOperationEventHandler(_NewObject_OnLispCommandsFound);
                    }
                }
                catch
                {
                    // The second attempt asks for XMLFormat.Document and passes this collection
                    // along.
                    _Commands = (ScriptCommands)XMLSerializer.Open(sFileName, XMLFormat.Document,this);
                    foreach (ScriptCommand _Command in _Commands)
                    {
                        System.Console.WriteLine(_Command.Command);
                        Int32 _Index = List.Add(_Command);
                        _Command.OnLispCommandsFound += new ScriptOperationEventHandler(_NewObject_OnLispCommandsFound);
                    }
                }

                if (OnCommandsLoaded != null)
                {
                    System.Console.WriteLine("Loaded commands");
                    objEventArgs = new ScriptOperationEventArgs();
                    // DataObject is this collection itself.
                    objEventArgs.DataObject = this;
                    objEventArgs.ItemIndex = 0;
                    objEventArgs.ScriptIsReady = this.Count > 0;
                    OnCommandsLoaded(this, objEventArgs);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                throw;
            }
        }

        public void ClearCommands()
        {       
        }

        /// <summary>
        /// Removes every command whose CommandType matches, working from an array copy so that
        /// removing from List does not disturb the loop. No per-item events are raised and
        /// subscriptions stay in place. After Startup or Close is cleared, the next read of that
        /// group's property seeds its two defaults again.
        /// </summary>
        public void ClearCommands(CommandType _CommandType)
        {
            Array _Commands;
            IEnumerator _CommandsEnumerator;
            ScriptCommand _Command;
            ScriptOperationEventArgs objEventArgs;
            try
            {
                _Commands = Array.CreateInstance(typeof(ScriptCommand), List.Count);
                List.CopyTo(_Commands, 0);
                _CommandsEnumerator = _Commands.GetEnumerator();
                while (_CommandsEnumerator.MoveNext())
                {
                    _Command = (ScriptCommand)_CommandsEnumerator.Current;
                    if (_Command.CommandType == _CommandType)
                    {
                        List.Remove(_Command);
                    }
                }
                if (OnCommandsCleared != null)
                {
                    objEventArgs = new ScriptOperationEventArgs();
                    objEventArgs.ScriptIsReady = this.Count > 0;
                    // DataObject is the live inner list, not a copy, so it reflects any later
                    // changes.
                    objEventArgs.DataObject = List;
                    OnCommandsCleared(this, objEventArgs);
                }
            }
            catch { }

        }
        
        /// <summary>
        /// Yields commands by index in raw list order through the int indexer. Count is read again
        /// on each step, so removing items during enumeration does not throw but can skip an item:
        /// if item 0 is removed at step 0, the next item moves into slot 0 and step 1 never sees
        /// it.
        /// </summary>
        public IEnumerator<ScriptCommand> GetEnumerator()
        {
            
            for (int i = 0; i < Count; i++)
                yield return this[i];
        }     
                    
        /// <summary>
        /// Reads PropertyChanged once for the null check and again to invoke it, and passes this
        /// collection as the sender.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
