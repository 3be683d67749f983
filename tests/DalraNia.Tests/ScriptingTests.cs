using System.Threading;
using DalraNia.Scripting;
using DalraNia.Scripting.Objects;
using DalraNia.Scripting.Objects.Errors;
using Xunit;

namespace DalraNia.Tests
{
    /// <summary>
    /// Runs small scripts through the movie script Engine, as the player does, and reads the
    /// result from alert.
    /// </summary>
    public class ScriptingTests
    {
        static string Run(string Script)
        {
            Engine E = new Engine(null);
            E.Initialise();
            string Result = null;
            E.ScriptError += delegate(object Sender, ScriptErrorEventArgs Error) { Result = "Error: " + Error.Message; };
            E.ScriptAlert += delegate(string Message) { Result = Message; };
            E.AddScript(Script, "Test");
            E.Run();
            return Result;
        }

        [Fact]
        public void VarInAFunctionIsLocalWhileAssignmentReachesTheOuterVariable()
        {
            Assert.Equal("1,2", Run("var r = 1; function g() { var r = 2; return r; }\nvar s = g();\nalert(r + ',' + s);"));
            Assert.Equal("7", Run("var r = 0; function f() { r = 7; }\nf();\nalert(r);"));
            Assert.Equal("20", Run("var n = 2; function f() { return n * 10; }\nalert(f());"));
        }

        [Fact]
        public void FunctionsSeeTheScopeTheyAreDeclaredInNotTheCallers()
        {
            Assert.Equal("global", Run("var v = 'global'; function show() { return v; }\nfunction caller() { var v = 'caller'; return show(); }\nalert(caller());"));
            Assert.Equal("10", Run("function outer() { var n = 5; function inner() { return n * 2; } return inner(); }\nalert(outer());"));
            Assert.Equal("120", Run("function f(n) { if (n <= 1) return 1; return n * f(n - 1); }\nalert(f(5));"));
            // A return inside a function ends the function only, not the script that called it.
            Assert.Equal("3", Run("function g() { return 1; }\nvar a = g();\nvar b = 2;\nalert(a + b);"));
        }

        [Fact]
        public void ANameFoundOnTheWithObjectIsCalledOnIt()
        {
            Assert.Equal("5,2", Run("var r = ''; with (Math) { r = max(1, 5) + ',' + floor(2.5); }\nalert(r);"));
        }

        [Fact]
        public void BreakAndContinueFollowTheirLabels()
        {
            Assert.Equal("3", Run("var r = 0; outer: for (var i = 0; i < 3; i++) { for (var j = 0; j < 3; j++) { if (j == 1) continue outer; r++; } }\nalert(r);"));
            Assert.Equal("1", Run("var r = 0; lbl: while (true) { while (true) { r++; break lbl; } }\nalert(r);"));
            Assert.Equal("13", Run("var r = 0; var i = 0; while (i < 5) { i++; if (i == 2) continue; r += i; }\nalert(r);"));
            Assert.Equal("10", Run("var r = 1; switch (r) { case 1: r = 10; break; default: r = 20; }\nalert(r);"));
        }

        [Fact]
        public void DoAndForInLoopsRunTheirBodies()
        {
            Assert.Equal("8", Run("var r = 0; do { r += 2; } while (r < 7);\nalert(r);"));
            Assert.Equal("6", Run("var r = 0; var a = new Array(1,2,3); for (var x in a) { r += x; }\nalert(r);"));
        }

        [Fact]
        public void ThrownValuesErrorObjectsAndHostFailuresAreCaughtAndFinallyRuns()
        {
            Assert.Equal("boom!", Run("var r = ''; try { throw 'boom'; } catch (e) { r = e; } finally { r += '!'; }\nalert(r);"));
            Assert.Equal("caught", Run("try { undefinedThing(); } catch (e) { alert('caught'); }"));
            Assert.Equal("badError", Run("try { throw new Error('bad'); } catch (e) { alert(e.message + e.name); }"));
        }

        [Fact]
        public void AnUncaughtFailureIsReportedOnceAsAScriptError()
        {
            Assert.StartsWith("Error: ", Run("alert('a');\nfoo();"));
            Engine E = new Engine(null);
            E.Initialise();
            int Errors = 0;
            E.ScriptError += delegate(object Sender, ScriptErrorEventArgs Error) { Errors++; };
            E.AddScript("foo();", "Test");
            E.Run();
            Assert.Equal(1, Errors);
            // Thrown values that are not strings are reported too.
            Assert.EndsWith(" : The value \"5\" was thrown and not caught.", Run("throw 5;"));
            Assert.StartsWith("Error: ", Run("throw new Object();"));
        }

        [Fact]
        public void NewObjectsFindMethodsOnThePrototype()
        {
            Assert.Equal("hi1", Run("function hi() { return 'hi' + this.n; }\nfunction A() { this.n = 1; }\nA.prototype.hi = hi;\nvar a = new A();\nalert(a.hi());"));
        }

        [Fact]
        public void IncrementAndDeleteWriteThroughPropertiesAndElements()
        {
            Assert.Equal("2undefined", Run("var o = new Object(); o.n = 1; o.n++; o.x = 5; delete o.x;\nalert(o.n + typeof o.x);"));
            Assert.Equal("7undefined", Run("var a = new Array(1,2,3); a[0] = 7; delete a[1];\nalert(a[0] + typeof a[1]);"));
        }

        [Fact]
        public void RootThisHoldsValues()
        {
            Assert.Equal("3", Run("this.x = 3;\nalert(this.x);"));
        }

        [Fact]
        public void BuiltInObjectsAnswer()
        {
            Assert.Equal("9HELLO52020", Run("var s = 'Hello'; var d = new Date(2020, 0, 15);\nalert(Math.max(2, 9) + s.toUpperCase() + s.length + d.getFullYear());"));
            Assert.Equal("3", Run("alert('abc'.indexOf('b') + \"xy\".length);"));
            Assert.Equal("a%20b,true,true", Run("var re = new RegExp('b+');\nalert(encodeURIComponent('a b') + ',' + isNaN(0/0) + ',' + re.test('abbc'));"));
            // RegExp's $1 to $9 are the capture groups of the last exec, and empty before any.
            RegExpObject.LastSearch = null;
            Assert.Equal("", RegExpObject.String1.ToString());
            Assert.Equal("true", Run("var re = new RegExp('a(b)(c)');\nalert(re.test('xabc'));"));
            Assert.Equal("b,c,", RegExpObject.String1 + "," + RegExpObject.String2 + "," + RegExpObject.String3);
        }

        [Fact]
        public void AnEngineClearedAndInitialisedAgainSeesItsGlobalsAndAStoppedRunIsNoLongerRunning()
        {
            Engine E = new Engine(null);
            E.Initialise();
            E.Clear();
            E.Initialise();
            string Result = null;
            E.ScriptError += delegate(object Sender, ScriptErrorEventArgs Error) { Result = "Error: " + Error.Message; };
            E.ScriptAlert += delegate(string Message) { Result = Message; };
            E.AddScript("alert(parseInt('12') + 1);\nwhile (true) { }", "Test");
            E.Run(true);
            for (int I = 0; I < 50 && Result == null; I++)
            {
                Thread.Sleep(100);
            }
            Assert.Equal("13", Result);
            Assert.True(E.Running);
            E.Stop();
            Assert.False(E.Running);
        }

        [Fact]
        public void AFractionalNumberPrintsWithoutGroupSeparatorsAndIsNeitherNaNNorInfinite()
        {
            Assert.Equal("1500.5", Run("alert(3001 / 2);"));
            Assert.Equal("false", Run("alert(isNaN(7 / 2));"));
            Assert.Equal("true", Run("alert(isFinite(7 / 2));"));
        }

        [Fact]
        public void SplitOnAnEmptySeparatorGivesTheCharactersAndEnds()
        {
            Engine E = new Engine(null);
            E.Initialise();
            string Result = null;
            E.ScriptAlert += delegate(string Message) { Result = Message; };
            E.AddScript("alert('abc'.split('').join('|'));", "Test");
            // In the background, so a split that never ends is stopped instead of holding the run.
            E.Run(true);
            for (int I = 0; I < 50 && Result == null; I++)
            {
                Thread.Sleep(100);
            }
            E.Stop();
            Assert.Equal("a|b|c", Result);
        }
    }
}
