/*
 * Hosts a script interpreter. Initialise builds a root Block holding the Global object's declared
 * members, the built-in constructors, Math and this, plus a RunBlock over that root. Hosts then
 * add objects and parse script text into the root with AddScript, Load or AddFunction. Run
 * evaluates the root on the calling thread or a new one, and RunFunction calls a parsed function
 * against the same run block while recording its thread so Stop can abort it. Errors from
 * registration, parsing and running are caught and raised through ScriptError rather than thrown.
 * Clear stops, disposes and forgets everything, so Initialise must run again before scripts can be
 * added or run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ZalneMex;

using DalraNia.Scripting.Blocks;
using DalraNia.Scripting.Objects;
using DalraNia.Scripting.Objects.Errors;
using System.Reflection;
using DalraNia.Scripting.CustomObjects;


namespace DalraNia.Scripting
{
    public sealed class Engine
    {
        /// <summary>
        /// Shared top-level scope: AddScript parses straight into it, AddFunction parses into child
        /// Blocks of it, and AddObject and AddGlobalObject declare variables on it.
        /// </summary>
        Block Root;
        /// <summary>
        /// Runtime state for Root. Run evaluates Root against it and RunFunction hands it to each
        /// function, so both see the same top-level values. Initialised reports whether it exists.
        /// </summary>
        RunBlock RootRunBlock;

        /// <summary>
        /// Created once in the constructor and kept across Clear, so every Initialise registers the
        /// same Global instance first.
        /// </summary>
        Global MyGlobal;

        /// <summary>
        /// The key is the runtime type of each global object, so only one global of a given type
        /// can be registered. A second one fails in Add and is reported as a script error. Clear
        /// empties it with the root, so Initialise registers the globals again.
        /// </summary>
        Dictionary<Type, object> MyGlobalObjects = new Dictionary<Type, object>();

        object MyOwner;

        public event ScriptErrorEventHandler ScriptError;
        public event ScriptAlertEventHandler ScriptAlert;
        public event ScriptConfirmEventHandler ScriptConfirm;
        public event ScriptPromptEventHandler ScriptPrompt;

        public bool AllowScriptId
        {
            get { return MyAllowScriptId; }
            set { MyAllowScriptId = value; }
        }
        bool MyAllowScriptId = true;

        public bool Running { get { return MyRunning; } }
        bool MyRunning = false;

        public bool Background { get { return MyBackground; } }
        bool MyBackground = false;

        public bool BreakOnParse
        {
            get { return MyBreakOnParse; }
            set { MyBreakOnParse = value; }
        }
        bool MyBreakOnParse = true;

        /// <summary>
        /// Used as a set of threads currently inside RunFunction; the value is always true. Every
        /// access is under lock(this), the same lock Stop takes while aborting them.
        /// </summary>
        Dictionary<Thread, bool> RunFunctionThreads = new Dictionary<Thread, bool>();

        //*******************************************************************************************************************************

        public Engine(object NewOwner)
        {
            MyOwner = NewOwner;

            // Global's alert, confirm and prompt requests are forwarded to this engine's events,
            // so hosts subscribe only to Engine.
            MyGlobal = new Global(this);
            MyGlobal.ScriptAlert += new ScriptAlertEventHandler(MyGlobal_ScriptAlert);
            MyGlobal.ScriptConfirm += new ScriptConfirmEventHandler(MyGlobal_ScriptConfirm);
            MyGlobal.ScriptPrompt += new ScriptPromptEventHandler(MyGlobal_ScriptPrompt);
        }

        public object Owner { get { return MyOwner; } }

        public Global global { get { return MyGlobal; } }

        //*******************************************************************************************************************************

        public void Initialise()
        {
            // Call Clear before initialising again: Clear disposes the previous root and run block
            // and empties the global registry, which Global's registration here depends on.
            Root = InitialiseRoot();
            Root.Label = "Root";
            // The run block is created only after the root holds all built-ins, with no parent.
            RootRunBlock = new RunBlock(Root, null);
        }

        public void OnScriptAlert(string Message)
        {
            // With no subscriber the alert is dropped.
            if (ScriptAlert != null) ScriptAlert(Message);
        }

        /// <summary>
        /// Errors are never rethrown. With no handler attached they are lost, so hosts need to
        /// subscribe before Initialise, which already reports registration errors here.
        /// </summary>
        public void OnScriptError(ScriptErrorEventArgs Error)
        {
            if (ScriptError != null)
            {
                ScriptError(this, Error);
                return;
            }
        }

        public void Stop()
        {
            Tools.WriteLine("--- Stop -----");
            // The thread pointer is cleared before Abort, so RunScript's own cleanup and a second
            // Stop do not act on a thread being aborted. The running flag is cleared here too, as
            // the abort skips that cleanup. A thread never aborts itself here, so Stop is safe to
            // call from script code.
            if (RunThread != null && RunThread.IsAlive && RunThread != Thread.CurrentThread)
            {
                try
                {
                    Thread RT = RunThread;

                    RunThread = null;
                    MyRunning = false;
                    RT.Abort();
                }
                catch (Exception E)
                {
                    Tools.WriteLine(E.Message);
                }
            }
            // Threads that are dead or current are skipped but still removed when the set is
            // cleared, so RunFunctionThreads is empty after each Stop.
            lock (this)
            {
                foreach (KeyValuePair<Thread, bool> KV in RunFunctionThreads)
                {
                    Thread RF = KV.Key;

                    if (RF == null) continue;
                    if (RF.IsAlive == false) continue;
                    if (RF == Thread.CurrentThread) continue;
                    try
                    {
                        RF.Abort();
                    }
                    catch (Exception E)
                    {
                        Tools.WriteLine(E.Message);
                    }
                }
                RunFunctionThreads.Clear();
            }
        }

        public void Clear()
        {
            Tools.WriteLine("Clear Engine");

            // Stopping first keeps the run thread and function threads from using Root while it is
            // disposed.
            Stop();

            if (Root != null)
            {
                Root.Dispose();
                Root = null;
            }
            // Emptying the registry lets the next Initialise add Global again without a
            // duplicate-key failure.
            MyGlobalObjects.Clear();

            if (RootRunBlock != null)
            {
                RootRunBlock.Dispose();
                RootRunBlock = null;
            }

            Tools.WriteLine("Engine Cleared");
        }

        public bool Initialised { get { return RootRunBlock != null; } }


        //*******************************************************************************************************************************
        private Block InitialiseRoot()
        {
            // The root has no parent. Its label "~Root" is overwritten with "Root" by Initialise.
            Block NewRoot = new Block(null,this,"~Root");

            // Global is registered first, so its declared members become top-level variables
            // before the built-in types are added.
            AddGlobal(NewRoot, global);

            // Each AddType binds the name to that type's constructor function, which carries the
            // prototype built from the type's declared members.
            AddType(NewRoot, "Function", typeof(FunctionObject));
            AddType(NewRoot, "Object", typeof(ScriptObjectObject));
            AddType(NewRoot, "String", typeof(StringObject));
            AddType(NewRoot, "Number", typeof(NumberObject));
            AddType(NewRoot, "Boolean", typeof(BooleanObject));
            AddType(NewRoot, "Array", typeof(ArrayObject));
            AddType(NewRoot, "Date", typeof(DateObject));
            AddType(NewRoot, "RegExp", typeof(RegExpObject));
            AddType(NewRoot, "Error", typeof(Objects.Errors.ErrorObject));

            AddStatic(NewRoot, "Math", new MathObject(this));

            // "this" at top level is a ThisObject wrapping the engine.
            if (this != null) NewRoot.AddVariable("this", new ThisObject(this));

            return NewRoot;
        }


        public object GetGlobalObject(Type NewType)
        {
            // The lookup is by exact runtime type, matching how AddGlobal keys entries. An
            // unregistered type makes the Dictionary indexer throw KeyNotFoundException.
            return MyGlobalObjects[NewType];
        }

        //*******************************************************************************************************************************
        public void AddGlobal(object NewGlobal)
        {
            // Uses the current Root. Before Initialise or after Clear, Root is null, so adding any
            // declared member fails and is reported through ScriptError.
            AddGlobal(Root, NewGlobal);
        }

        private void AddGlobal(Block B, object NewGlobal)
        {
            try
            {
                // A second global of the same type makes Add throw before any of its members are
                // added.
                MyGlobalObjects.Add(NewGlobal.GetType(), NewGlobal);

                // DeclaredOnly limits registration to members written on the object's own class;
                // inherited members are never exposed.
                MemberInfo[] MI = NewGlobal.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly);
                string Name = null;

                for (int i = 0; i < MI.Length; i++)
                {
                    object[] CAs = MI[i].GetCustomAttributes(typeof(Declared), true);
                    if (CAs.Length > 0)
                    {
                        Declared DA = (Declared)CAs[0];

                        // A null or empty Declared.Name falls back to the member name, so
                        // userAgent with no Name is registered as "userAgent".
                        if (DA.Name != null && DA.Name.Length > 0) Name = DA.Name; else Name = MI[i].Name;

                        // Only properties and methods match the two branches; any other Declared
                        // member is skipped.
                        if (MI[i].MemberType == MemberTypes.Property)
                        {

                            PropertyObject PO = new PropertyObject(MI[i], this, DA.Foreign);
                            // Foreign members are bound to the registered instance through Owner;
                            // non-foreign ones get no owner here.
                            if (DA.Foreign) PO.Owner = NewGlobal;
                            B.AddVariable(Name, PO);
                        }

                        if (MI[i].MemberType == MemberTypes.Method)
                        {
                            FunctionObject FO = new FunctionObject(MI[i], null, this, DA.Foreign, DA.HasScriptId);
                            if (DA.Foreign) FO.Owner = NewGlobal;
                            B.AddVariable(Name, FO);
                        }
                    }
                }
            }
            catch (Exception E)
            {
                Tools.WriteLine(E);
                OnScriptError(new ScriptErrorEventArgs(E));
            }
        }

        //*******************************************************************************************************************************
        public void AddType(string NewName, Type NewType)
        {
            AddType(Root, NewName, NewType);
        }

        private void AddType(Block B, string NewName, Type NewType)
        {
            try
            {
                // GetMembers() returns all public instance and static members, inherited ones
                // included, unlike the DeclaredOnly lookup in AddGlobal.
                MemberInfo[] MI = NewType.GetMembers();
                Prototype P = new Prototype(NewName,this);
                FunctionObject C = null;
                string MyName = null;

                for (int i = 0; i < MI.Length; i++)
                {
                    object[] CAs = MI[i].GetCustomAttributes(typeof(Declared), true);
                    if (CAs.Length > 0)
                    {
                        Declared DA = (Declared)CAs[0];

                        // Normal and Static members are handled the same way. A property becomes a
                        // PropertyObject; any other member becomes a FunctionObject. Both are
                        // fixed sub-values of the prototype.
                        if (DA.DeclaredType == DeclaredTypes.Normal)
                        {
                            if (DA.Name != null && DA.Name.Length > 0) MyName = DA.Name; else MyName = MI[i].Name;

                            if (MI[i].MemberType == MemberTypes.Property)
                            {
                                P.setFixedSubValue(MyName, new PropertyObject(MI[i], this, false));
                                continue;
                            }
                            P.setFixedSubValue(MyName, new FunctionObject(MI[i], null, this, false, false));
                        }
                        else if (DA.DeclaredType == DeclaredTypes.Static)
                        {
                            if (DA.Name != null && DA.Name.Length > 0) MyName = DA.Name; else MyName = MI[i].Name;

                            if (MI[i].MemberType == MemberTypes.Property)
                            {
                                P.setFixedSubValue(MyName, new PropertyObject(MI[i], this, false));
                                continue;
                            }
                            P.setFixedSubValue(MyName, new FunctionObject(MI[i], null, this, false, false));
                        }
                        else if (DA.DeclaredType == DeclaredTypes.Constructor)
                        {
                            // Only the first member declared as Constructor, in GetMembers order,
                            // is used; later ones are ignored.
                            if (P.constructor == null)
                            {
                                C = new FunctionObject(MI[i], P, this, false, false);
                                C.IsConstructor = true;
                                P.constructor = C;
                            }
                        }
                    }
                }
                // The script name is bound to the constructor, not the Prototype. With no Declared
                // constructor C is still null, and the name is bound to null.
                B.AddVariable(NewName, C);
            }
            catch (Exception E)
            {
                Tools.WriteLine(E);
                OnScriptError(new ScriptErrorEventArgs(E));
            }
        }

        //*******************************************************************************************************************************
        private void AddStatic(Block B, string NewName, ScriptObject NewType)
        {
            try
            {
                // Only Normal members are used. They are set as sub-values on the object itself,
                // and then the object is bound under NewName, as Math is.
                MemberInfo[] MI = NewType.GetType().GetMembers(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);
                string MyName = null;

                for (int i = 0; i < MI.Length; i++)
                {
                    object[] CAs = MI[i].GetCustomAttributes(typeof(Declared), true);
                    if (CAs.Length > 0)
                    {
                        Declared DA = (Declared)CAs[0];
                        DeclaredTypes Ty = DA.DeclaredType;

                        if (Ty == DeclaredTypes.Normal)
                        {
                            if (DA.Name != null && DA.Name.Length > 0) MyName = DA.Name; else MyName = MI[i].Name;

                            if (MI[i].MemberType == MemberTypes.Property)
                                NewType.setSubValue(MyName, null, new PropertyObject(MI[i], this, false));
                            else
                                NewType.setSubValue(MyName, null, new FunctionObject(MI[i], null, this, false, false));
                        }
                    }
                }
                B.AddVariable(NewName, NewType);
            }
            catch (Exception E)
            {
                Tools.WriteLine(E);
                OnScriptError(new ScriptErrorEventArgs(E));
            }
        }

        //*******************************************************************************************************************************

        public void AddObject(object Obj, string Name)
        {
            try
            {
                // Root gets the declaration. Once the run block exists, the value is also set
                // there so code running against it sees the object.
                ForeignObject FO = new ForeignObject(Obj, this);
                Root.AddVariable(Name, FO);

                if (RootRunBlock != null)
                    RootRunBlock.Set(Name, FO);
            }
            catch (Exception E)
            {
                Tools.WriteLine(E);
                OnScriptError(new ScriptErrorEventArgs(E));
            }
        }


        public void AddGlobalObject(object Obj, string ObjName, string NewHelpfulName)
        {
            try
            {
                // The wrapper is declared under ObjName. Unlike AddObject, nothing is set on the
                // run block.
                ForeignObject FO = new ForeignObject(Obj, this);
                Root.AddVariable(ObjName, FO);

                MemberInfo[] MI = Obj.GetType().GetMembers(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public);
                string Name = null;

                for (int i = 0; i < MI.Length; i++)
                {
                    object[] CAs = MI[i].GetCustomAttributes(typeof(Declared), true);
                    if (CAs.Length > 0)
                    {
                        Declared DA = (Declared)CAs[0];

                        if (DA.Name != null && DA.Name.Length > 0)
                            Name = DA.Name;
                        else
                            Name = MI[i].Name;

                        // Each Declared property also becomes a top-level link, so scripts can
                        // reach it without the object prefix. The variable uses the Declared name,
                        // but the link targets the member's own name. Methods are not linked.
                        if (MI[i].MemberType == MemberTypes.Property)
                            Root.AddVariable(Name, new LinkPropertyObject(MI[i].Name, FO, this));
                    }
                }
            }
            catch (Exception E)
            {
                Tools.WriteLine(E);
                OnScriptError(new ScriptErrorEventArgs(E));
            }
        }

        //*******************************************************************************************************************************

        private void AddFunctionThread()
        {
            Thread Th = Thread.CurrentThread;

            lock (this)
            {
                // A nested RunFunction on the same thread does not add a second entry.
                if (RunFunctionThreads.ContainsKey(Th) == false)
                    RunFunctionThreads.Add(Th, true);
            }
        }
        private void RemoveFunctionThread()
        {
            // Removes the calling thread from the set under the same lock Stop uses.
            Thread Th = Thread.CurrentThread;

            lock (this)
            {
                if (RunFunctionThreads.ContainsKey(Th))
                {
                    if (Th != null && Th.IsAlive && Th != Thread.CurrentThread)
                    {
                        try
                        {
                            Th.Abort();
                        }
                        catch (Exception E)
                        {
                            Tools.WriteLine(E.Message);
                        }
                    }
                    RunFunctionThreads.Remove(Th);
                }
            }
        }

        //*******************************************************************************************************************************
        public ScriptObject RunFunction(FunctionObject FO, ScriptObject This, params ScriptObject[] Args)
        {
            try
            {
                // Returns null without reporting when the engine is not initialised or there is no
                // function. Failures instead return a false BooleanObject.
                if (Root == null || FO == null) return null;

                AddFunctionThread();

                // Running against the root run block lets the function read and change the same
                // top-level variables that Run uses.
                FO.CurrentRunBlock = RootRunBlock;

                ScriptObject NewResult = FO.call(This, Args);

                RemoveFunctionThread();

                return NewResult;
            }
            catch (TargetInvocationException TIE)
            {
                Tools.WriteLine("Script Abort");
                OnScriptError(new ScriptErrorEventArgs(TIE));

                RemoveFunctionThread();
                return new BooleanObject(false, this);
            }
            catch (Exception E)
            {
                Tools.WriteLine("Unknown Engine Error " + E.Message);
                while (E.InnerException != null) E = E.InnerException; //Find first error in list

                ScriptErrorEventArgs NewArgs = new ScriptErrorEventArgs(E);
                NewArgs.Message = ZalneMex.Languages.Lang.Parse(FO.HelpfulName) + " : " + NewArgs.Message;
                OnScriptError(NewArgs);

                RemoveFunctionThread();
                return new BooleanObject(false, this);
            }
        }

        //*******************************************************************************************************************************
        public void Load(string FileName)
        {
            // File errors from StreamReader are not caught here and reach the caller. Only the
            // file name without its directory becomes the script's HelpfulName.
            StreamReader SR = new StreamReader(FileName);
            string NewScript = SR.ReadToEnd();
            SR.Close();

            AddScript(NewScript, Path.GetFileName(FileName));
        }
        //*******************************************************************************************************************************
        public FunctionObject AddFunction(string NewScript, string HelpfulName)
        {
            // Null or empty text returns null. Otherwise a FunctionObject is always returned, even
            // when parsing fails, and the failure goes to ScriptError instead.
            if (NewScript == null || NewScript.Length == 0) return null;

            FunctionObject NewFunction = new FunctionObject(this, HelpfulName);

            Tools.WriteLine("*************** AddFunction ******************");
            try
            {
                // The body is a child of Root, so the function's code is parsed into its own Block
                // under the shared top level.
                Block NewRoot = new Block(Root, this, HelpfulName);
                // The body is attached before parsing, so a function object with a body exists
                // even if Parse.Script throws.
                NewFunction.SetBody(NewRoot);

                string Result = DalraNia.Scripting.Parse.Script(NewRoot, NewScript, BreakOnParse, HelpfulName);

                if (Result != null && Result.Length > 0)
                {
                    OnScriptError(new ScriptErrorEventArgs(new ErrorException(new Objects.Errors.ErrorObject(new ZalneMex.Languages.LangText(Result), this))));
                    return NewFunction;
                }
            }
            catch (Exception E)
            {
                Tools.WriteLine(E);
                OnScriptError(new ScriptErrorEventArgs(E));
            }
            return NewFunction;
        }
        //*******************************************************************************************************************************
        public bool AddScript(string NewScript, string HelpfulName)
        {
            // Returns false only when the engine is not initialised or parsing throws. Empty text,
            // and error text returned by Parse.Script, both still return true.
            if (Root == null) return false;
            if (NewScript == null || NewScript.Length == 0) return true;

            Tools.WriteLine("*************** AddScript ******************");
            try
            {
                // The script is parsed directly into Root, so its declarations join the shared
                // top-level scope that later scripts and Run use.
                string Result = DalraNia.Scripting.Parse.Script(Root, NewScript, BreakOnParse, HelpfulName);

                if (Result != null && Result.Length > 0)
                {
                    OnScriptError(new ScriptErrorEventArgs(new ErrorException(new Objects.Errors.ErrorObject(new ZalneMex.Languages.LangText(Result), this))));
                }
            }
            catch (Exception E)
            {
                Tools.WriteLine(E);
                OnScriptError(new ScriptErrorEventArgs(E));
                return false;
            }
            return true;
        }
        //*******************************************************************************************************************************
        Thread RunThread;
        private void RunScript()
        {
            RunThread = Thread.CurrentThread;
            MyRunning = true;

            Tools.WriteLine("*************** RUN ******************");
            try
            {
                if (Root != null)
                {
                    Evaluate.RunNewBlock(Root, RootRunBlock);
                    // A non-empty label with a flow type other than None means a labelled jump
                    // reached the root without finding its target. It is reported as
                    // ~ErrorLabelNotFound followed by the label.
                    if (RootRunBlock.Flow.Label != null && RootRunBlock.Flow.Label.Length > 0 && RootRunBlock.Flow.FlowType != FlowTypes.None)
                    {
                        throw new ErrorException(new Objects.Errors.ErrorObject(new ZalneMex.Languages.LangText("~ErrorLabelNotFound," + RootRunBlock.Flow.Label), this));
                    }
                }
            }
            catch (TargetInvocationException TIE)
            {
                // Reported without unwrapping or a prefix, as RunFunction does.
                OnScriptError(new ScriptErrorEventArgs(TIE));
            }
            catch (Exception E)
            {
                Tools.WriteLine(E);
                while (E.InnerException != null) E = E.InnerException; //Find first error in list

                ScriptErrorEventArgs NewArgs = new ScriptErrorEventArgs(E);
                // The message is prefixed with the text Lang.Parse gives for "~General".
                NewArgs.Message = ZalneMex.Languages.Lang.Parse("~General") + " : " + NewArgs.Message;
                OnScriptError(NewArgs);
            }
            // These lines are skipped if the thread is aborted, because ThreadAbortException is
            // rethrown after the catch. Stop clears MyRunning and RunThread itself for that reason.
            MyRunning = false;
            RunThread = null;
        }

        public void Run(bool Background)
        {
            if (Background)
            {
                // In background mode Run returns at once and Running tracks progress. Without it,
                // Run blocks until RunScript finishes.
                Thread Th = SafeThread.Start(delegate() { RunScript(); });
                Th.Name = "Run Script";
            }
            else
                RunScript();
        }

        public void Run()
        {
            Run(false);
        }

        //*******************************************************************************************************************************

        bool MyGlobal_ScriptConfirm(string Message)
        {
            // With no subscriber, confirm answers false and prompt (below) returns an empty
            // string.
            if (ScriptConfirm != null) return ScriptConfirm(Message);
            return false;
        }

        string MyGlobal_ScriptPrompt(string Message, string DefaultValue)
        {
            if (ScriptPrompt != null) return ScriptPrompt(Message, DefaultValue);
            return "";
        }

        void MyGlobal_ScriptAlert(string Message)
        {
            if (ScriptAlert != null) ScriptAlert(Message);
        }


        //*******************************************************************************************************************************

        public override string ToString()
        {
            // Prints the root Block's text under a "[Script]" header, or "[Script Empty]" before
            // Initialise or after Clear.
            if (Root == null) return "[Script Empty]";
            return "[Script]\r\n" + Root.ToString();
        }
    }
}
