/*
 * Parses JSON-like text into a tree of JElement nodes with one forward character scan. A single
 * JSONParseStatus carries the read position, quote state and name-or-value mode through all the
 * recursive JElement constructors, so each nested element resumes where the previous one stopped.
 * Each node keeps scalar pairs as strings, nested objects or arrays under their names, and unnamed
 * nested objects as ordered children. Name lists beside the dictionaries keep insertion order for
 * index access. Numbers and literals stay as their source text.
 */
namespace ZalneMex.CustomValues
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;

    public class JSON
    {
        public JElement Root;

        /// <summary>
        /// Outer brackets are stripped first, so a top-level array such as [{...},{...}] is read as
        /// {...},{...}, and each object becomes a child of Root. A top-level object {...} gives
        /// Root one child. A null Source throws at StartsWith.
        /// </summary>
        public JSON(string Source)
        {

            if (Source.StartsWith("[") && Source.EndsWith("]"))
            {
                Source = Source.Substring(1, Source.Length - 2);
            }
            JSONParseStatus parseStatus = new JSONParseStatus();
            Root = new JElement(Source, parseStatus, false);
        }


    }

    /// <summary>
    /// Mutable cursor shared by every JElement built from one source. InName starts true because a
    /// parse begins by reading a name.
    /// </summary>
    public class JSONParseStatus
    {
        public int Pos;
        public int Level;
        public bool InQuote;
        public bool InName = true;
    }

    public class JElement
    {
        /// <summary>
        /// Objects met while in name mode, such as array entries or top-level objects, kept in
        /// source order.
        /// </summary>
        List<JElement> MySubElements = new List<JElement>();
        Dictionary<string, string> MyStringProperties = new Dictionary<string, string>();
        Dictionary<string, JElement> MyElementProperties = new Dictionary<string, JElement>();
        /// <summary>
        /// MyStringNames and MyElementNames record keys in insertion order; the index getters look
        /// up the dictionaries through them.
        /// </summary>
        List<string> MyStringNames = new List<string>();
        List<string> MyElementNames = new List<string>();

        /// <summary>
        /// In an array, scalars have no name, so each entry is stored as a string property whose
        /// name is the entry text and whose value is empty: [1,2] holds 1 and 2, each with an empty
        /// value.
        /// </summary>
        bool IsArray = false;

        public int CountChildren
        {
            get
            {
                return MySubElements.Count;
            }
        }
        public int CountStrings
        {
            get
            {
                return MyStringProperties.Count;
            }
        }
        public int CountElements
        {
            get
            {
                return MyElementProperties.Count;
            }
        }
        public JElement GetChild(int Index)
        {
            return MySubElements[Index];
        }
        public string GetStringName(int Index)
        {
            return MyStringNames[Index];
        }
        public string GetElementName(int Index)
        {
            return MyElementNames[Index];
        }
        /// <summary>
        /// Index follows insertion order; a duplicate name appears under its suffixed key.
        /// </summary>
        public string GetString(int Index)
        {
            return MyStringProperties[MyStringNames[Index]];
        }
        public JElement GetElement(int Index)
        {
            return MyElementProperties[MyElementNames[Index]];
        }
        public string GetString(string Name)
        {
            return MyStringProperties[Name];
        }
        public JElement GetElement(string Name)
        {
            return MyElementProperties[Name];
        }

        /// <summary>
        /// Reads from Status.Pos up to the matching closing bracket or the end of Source. Trace for
        /// {"a":"b"}: the opening quote sets InQuote and a goes to P. The closing quote only
        /// switches to value mode, and the colon confirms it. b goes to V, the next closing quote
        /// stores a = b and resets to name mode, and the brace returns.
        /// </summary>
        public JElement(string Source, JSONParseStatus Status, bool NewIsArray)
        {
            IsArray = NewIsArray;

            char C;
            StringBuilder P = new StringBuilder();
            StringBuilder V = new StringBuilder();
            // The loop is character-based; whitespace outside quotes is skipped, and numbers and
            // literals are collected unquoted.
            for (; Status.Pos < Source.Length; Status.Pos++)
            {
                C = Source[Status.Pos];
                switch (C)
                {
                    // The closing quote hands off to AddProperty, which either ends a name or
                    // stores a finished pair, depending on the mode.
                    case '"':
                        if (Status.InQuote)
                        {
                            AddProperty(P, V, Status);
                            Status.InQuote = false;
                        }
                        else
                        {
                            Status.InQuote = true;
                        }
                        break;
                    case ',':
                        if (Status.InQuote)
                        {
                            if (Status.InName)
                            {
                                P.Append(C);
                            }
                            else
                            {
                                V.Append(C);
                            }
                        }
                        else
                        {
                            // Unquoted values such as numbers are stored here, at the comma that
                            // follows them. After a quoted value P is already empty, so nothing is
                            // added.
                            if (P.Length > 0)
                            {
                                AddProperty(P, V, Status);
                            }
                        }
                        break;
                    case '[':
                    case '{':
                        if (Status.InQuote)
                        {
                            if (Status.InName)
                            {
                                P.Append(C);
                            }
                            else
                            {
                                V.Append(C);
                            }
                        }
                        else
                        {
                            // A nested value steps past the bracket, resets to name mode so the
                            // child starts by reading a name, and recurses with the shared status.
                            // It then steps back one, because the child leaves Pos just past its
                            // closing bracket and this loop increments again. In value mode the
                            // child is stored under the pending name in P, which still holds it
                            // because ending a name does not clear P.
                            if (Status.InName == false)
                            {
                                Status.Pos++;
                                Status.Level++;
                                Status.InName = true;
                                JElement E = new JElement(Source, Status, C == '[');
                                AddProperty(P, E, Status);
                                Status.Pos--;
                            }
                            else
                            {
                                // In name mode the nested element has no name, so it becomes a
                                // child.
                                Status.Pos++;
                                Status.Level++;
                                JElement E = new JElement(Source, Status, C == '[');
                                MySubElements.Add(E);
                                Status.Pos--;
                            }
                        }
                        break;
                    case ']':
                    case '}':
                        if (Status.InQuote)
                        {
                            if (Status.InName)
                            {
                                P.Append(C);
                            }
                            else
                            {
                                V.Append(C);
                            }
                        }
                        else
                        {
                            // A trailing unquoted value, like the 5 in {"n":5}, is stored before
                            // returning. Pos moves past the bracket to match the caller's step
                            // back.
                            if (P.Length > 0)
                            {
                                AddProperty(P, V, Status);
                            }
                            Status.Pos++;
                            Status.Level--;
                            return;
                        }
                        break;
                    case '\\':
                        if (Status.InQuote)
                        {
                            Status.Pos++;
                            // An escape is decoded from the next character; unknown escapes copy
                            // it literally. A backslash at the very end throws IndexOutOfRange.
                            C = Source[Status.Pos];
                            switch (C)
                            {
                                case 'n': C = '\n'; break;
                                case 't': C = '\t'; break;
                                case 'r': C = '\r'; break;
                                case 'b': C = '\b'; break;
                                case 'f': C = '\f'; break;
                                // Four hex digits after u become one character; for example, 0041
                                // gives A, and Pos moves onto the last digit. If fewer than four
                                // characters remain or they are not hex, the u itself is appended.
                                case 'u':
                                    int U;
                                    if (Status.Pos + 4 < Source.Length && int.TryParse(Source.Substring(Status.Pos + 1, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out U))
                                    {
                                        C = (char)U;
                                        Status.Pos += 4;
                                    }
                                    break;
                            }
                            if (Status.InName)
                            {
                                P.Append(C);
                            }
                            else
                            {
                                V.Append(C);
                            }
                        }
                        break;
                    case ':':
                        if (Status.InQuote)
                        {
                            if (Status.InName)
                            {
                                P.Append(C);
                            }
                            else
                            {
                                V.Append(C);
                            }
                        }
                        else
                        {
                            // An unquoted colon switches to value mode; inside quotes it is
                            // ordinary text.
                            Status.InName = false;
                        }
                        break;
                    default:
                        // Whitespace is kept inside quotes and dropped outside, so "a b" keeps its
                        // space, while [1, 2] reads as 1 and 2.
                        if (Status.InQuote == false && char.IsWhiteSpace(C))
                        {
                            break;
                        }
                        if (Status.InName)
                        {
                            P.Append(C);
                        }
                        else
                        {
                            V.Append(C);
                        }
                        break;
                }
            }

        }
        /// <summary>
        /// At the closing quote of an object name, only the mode flips, and P keeps the name for
        /// the value to come. Any other call stores P with V, resets to name mode and clears both
        /// builders.
        /// </summary>
        void AddProperty(StringBuilder Name, StringBuilder Value, JSONParseStatus Status)
        {
            if (Status.InName && IsArray == false)
            {
                Status.InName = false;
                return;
            }
            Status.InName = true;
            // A duplicate name gets the first free numbered suffix: a second a is stored as "a
            // (1)", a third as "a (2)".
            if (MyStringProperties.ContainsKey(Name.ToString()))
            {
                int X = 0;
                do
                {
                    X++;
                }
                while (MyStringProperties.ContainsKey(Name.ToString() + " (" + X.ToString() + ")"));
                MyStringProperties.Add(Name.ToString() + " (" + X.ToString() + ")", Value.ToString());
                MyStringNames.Add(Name.ToString() + " (" + X.ToString() + ")");
            }
            else
            {
                MyStringProperties.Add(Name.ToString(), Value.ToString());
                MyStringNames.Add(Name.ToString());
            }
            Name.Length = 0;
            Value.Length = 0;
        }
        /// <summary>
        /// Stores a nested element under the pending name, with the same duplicate suffixing, and
        /// clears only the name. String and element names are checked separately, so a string a and
        /// an element a can coexist.
        /// </summary>
        void AddProperty(StringBuilder Name, JElement Value, JSONParseStatus Status)
        {
            Status.InName = true;
            if (MyElementProperties.ContainsKey(Name.ToString()))
            {
                int X = 0;
                do
                {
                    X++;
                }
                while (MyElementProperties.ContainsKey(Name.ToString() + " (" + X.ToString() + ")"));
                MyElementProperties.Add(Name.ToString() + " (" + X.ToString() + ")", Value);
                MyElementNames.Add(Name.ToString() + " (" + X.ToString() + ")");
            }
            else
            {
                MyElementProperties.Add(Name.ToString(), Value);
                MyElementNames.Add(Name.ToString());
            }
            Name.Length = 0;
        }

        public override string ToString()
        {
            StringBuilder Output = new StringBuilder();

            Output.Append("[ JElement " +
                "Elements=" + CountElements + " " +
                "Strings=" + CountStrings + " " +
                "Children=" + CountChildren + " ]\r\n");
            return Output.ToString();
        }

        /// <summary>
        /// Children are appended through their summary ToString, so only one level of detail is
        /// shown.
        /// </summary>
        public string ToDetailedString()
        {
            StringBuilder Output = new StringBuilder();

            Output.Append("[ JElement " +
                "Elements=" + CountElements + " " +
                "Strings=" + CountStrings + " " +
                "Children=" + CountChildren + " ]\r\n");

            for (int i = 0; i < CountElements; i++)
            {
                Output.Append("Element. " + GetElementName(i) + "\r\n");
            }
            for (int i = 0; i < CountStrings; i++)
            {
                Output.Append("String. " + GetStringName(i) + "=" + GetString(i) + "\r\n");
            }
            if (CountChildren > 0)
            {
                Console.WriteLine("Children:");
                for (int i = 0; i < CountChildren; i++)
                {
                    Output.Append(GetChild(i));
                }
            }
            return Output.ToString();
        }


    }
}
