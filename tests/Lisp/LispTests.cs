using System;
using System.IO;
using Talrono.FX.Scripting.Lisp;
using Xunit;

public class LispTests
{
	/// <summary>
	/// A machine over an environment holding a few functions of LispFunctions under names of the
	/// test's choosing (the default environment's names are hidden strings).
	/// </summary>
	static LispMachine Machine()
	{
		var environment = new LispEnvironment();
		environment.DefineFunction("+", (Func<object[], object>)LispFunctions.Add);
		environment.DefineFunction("*", (Func<object[], object>)LispFunctions.Multiply);
		environment.DefineFunction("<", (Func<object[], object>)LispFunctions.LessThan);
		environment.DefineFunction("gensym", (Func<object[], LispEnvironment, object>)LispFunctions.GenerateSymbol);
		return new LispMachine(null) { Environment = environment };
	}

	[Fact]
	public void AProgramWithDefinitionsAndLambdasIsEvaluatedPrintedAndFillsATemplate()
	{
		var machine = Machine();
		object value = machine.Evaluate(
			"(define square (lambda (x) (* x x))) ; a comment\n" +
			"(define n 4)\n" +
			"(if (< n 5) (+ (square n) 1) 0)");

		Assert.Equal(17, value);
		Assert.Equal("'(1 \"a \\\"b\\\"\" #t (2.5))", machine.Visualize(machine.Evaluate("'(1 \"a \\\"b\\\"\" #t (2.5))")));
		Assert.Equal("'(1 2 3)", machine.Visualize(machine.Evaluate("`(1 ,(+ 1 1) ,@(quote (3)))")));
	}

	[Fact]
	public void UnknownSymbolsAndBadFormsGiveTheLispErrors()
	{
		var machine = Machine();
		Assert.Contains("nothing", Assert.Throws<LispException>(() => machine.Evaluate("(+ nothing 1)")).Message);
		Assert.Throws<LispException>(() => machine.Evaluate("(1 2)"));
		Assert.Throws<LispException>(() => machine.Evaluate("((lambda (x y) x) 1)"));
		Assert.Throws<LispException>(() => machine.Evaluate("(define n 1) (define n 2)"));
	}

	[Fact]
	public void EveryFormOfABodyRunsAndAnAssignmentRunsOnlyWhereItIsReached()
	{
		var machine = Machine();
		Assert.Equal(6, machine.Evaluate("((lambda (x) (define y 5) (+ x y)) 1)"));
		Assert.Equal(1, machine.Evaluate("(define n 1) (if (< 2 1) (set! n 2) 0) n"));

		// set! in a child machine changes the parent's binding, not a copy in the child.
		new LispMachine(machine).Evaluate("(set! n 3)");
		Assert.Equal(3, machine.Evaluate("n"));
	}

	[Fact]
	public void TheTemplateRemovesTheVariablesOfItsText()
	{
		var machine = Machine();
		Assert.Equal("3", LispTemplate.Evaluate("sum: @(+ 1 2)@", machine));
		Assert.Equal(" end", LispTemplate.Evaluate("@(+ 1 2)@ end", machine));
		Assert.DoesNotContain(machine.Environment, entry => entry.Value is object[]);
	}

	[Fact]
	public void TheLispWordPrintsEachValueUntilExit()
	{
		var output = new StringWriter();
		var error = new StringWriter();
		using var program = new Program();
		program.SetInput(new StringReader("(quote (1 2))\nnothing\n\"text\"\n(exit)\n5\n"));
		program.SetOutput(output);
		program.SetError(error);
		program.SetArguments(new[] { "lisp" });
		program.Run();

		Assert.Equal(0, program.ExitCode);
		Assert.Equal(": '(1 2)\n: : \"text\"\n: ", output.ToString().Replace("\r\n", "\n"));
		Assert.Contains("nothing", error.ToString());
	}

	[Fact]
	public void TheReplLeavesAnExitOfAnOuterScopeWhereItWas()
	{
		var outer = new LispEnvironment();
		outer.DefineFunction("exit", (Func<object[], object>)LispFunctions.Add);
		var machine = new LispMachine(null) { Environment = new LispEnvironment(outer) };
		var repl = new LispRepl(machine) { InputReader = new StringReader("(exit)\n"), OutputWriter = new StringWriter() };

		repl.Run();

		Assert.False(machine.Environment.Defines("exit"));
	}
}
