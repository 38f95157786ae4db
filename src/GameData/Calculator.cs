/*
 * Evaluates a space-separated infix expression to a double in one pass, applying each operation as
 * soon as its operands are present instead of building a postfix list. Each token is classified by
 * its first character as a parenthesis, number, variable, lookup or named operation. Operations
 * come from a static table built once; each entry says how many operands it takes from before and
 * after its token and how tightly it binds. Variables and lookups are resolved through the
 * StatCalculator passed in. The random generator used by RND is static state that is set from the
 * seed for one call and cleared when the call ends.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace InfiniteCave.GameData
{
    class Calculator
    {
        /// <summary>
        /// Arguments of a prefix function go in parentheses, separated only by spaces, so "EXP ( 2
        /// 3 )" gives 8. "2 + 3 * 4" gives 14: "*" has a higher priority than "+", so "+" is still
        /// pending when "*" arrives, and both are applied at the end.
        /// </summary>
        public static double EvaluateExpression(string expression, StatCalculator lookupManager = null, int? seed = null)
        {
            // With the same seed, RND tokens in one call produce the same sequence each time.
            if (seed != null)
                r = new Random((int)seed);
            Stack<string> operators = new Stack<string>();

            // One counter per pending operator or parenthesis, plus the top-level counter pushed
            // here. Each counter holds the operands completed since its owner was pushed, and an
            // operator is applied only when its counter equals its postNumbers.
            Stack<int> numsOnStackForParenth = new Stack<int>();
            numsOnStackForParenth.Push(0);

            Stack<double> operands = new Stack<double>();
            foreach (string tok in expression.Split(' '))
            {
                // Only the first character decides the token type. Tokens must be separated by
                // exactly one space, because an empty token has no first character.
                switch (GetType(tok[0]))
                {
                    case TokenType.OPEN:
                        // "(" is pushed as an operator so that reductions stop at it, and it gets
                        // its own counter for the operands inside it.
                        operators.Push(tok);
                        numsOnStackForParenth.Push(0);
                        break;
                    case TokenType.FUNCTION:

                        // Before the new operation is pushed, pending operations that already have
                        // their trailing operands and bind at least as tightly are applied. Equal
                        // priority also reduces, so "8 / 4 / 2" gives 1, not 4.
                        while (operators.Count != 0 && GetType(operators.Peek()[0]) == TokenType.FUNCTION &&
                            KnownOperations[operators.Peek()].postNumbers == numsOnStackForParenth.Peek() &&
                            (KnownOperations[operators.Peek()].priority >= KnownOperations[tok].priority))
                        {
                            numsOnStackForParenth.Pop();
                            // The finished operator's counter is dropped, and its result counts as
                            // one operand in the enclosing counter, less the preNumbers operands
                            // it consumed from there. After "2 + 3" reduces, the enclosing counter
                            // goes from 1 to 1 + 1 - 1 = 1.
                            numsOnStackForParenth.Push(numsOnStackForParenth.Pop() + 1 - KnownOperations[operators.Peek()].preNumbers);
                            // f pops its own operands from the shared stack, and its result is
                            // pushed back for the next operation.
                            operands.Push(KnownOperations[operators.Pop()].f(operands));
                        }

                        operators.Push(tok);
                        numsOnStackForParenth.Push(0);
                        break;
                    case TokenType.CLOSE:
                        // A closing parenthesis applies every ready operation above the matching
                        // "(" without comparing priorities. The loop stops at "(" because its type
                        // is OPEN.
                        while (operators.Count != 0 && GetType(operators.Peek()[0]) == TokenType.FUNCTION &&
                            KnownOperations[operators.Peek()].postNumbers == numsOnStackForParenth.Peek())
                        {
                            numsOnStackForParenth.Pop();
                            numsOnStackForParenth.Push(numsOnStackForParenth.Pop()+1 - KnownOperations[operators.Peek()].preNumbers);
                            operands.Push(KnownOperations[operators.Pop()].f(operands));
                        }
                        operators.Pop();
                        // The parenthesis counter is folded into the enclosing one. In "EXP ( 2 3
                        // )" this gives EXP's counter 2, which matches its postNumbers.
                        numsOnStackForParenth.Push(numsOnStackForParenth.Pop() + numsOnStackForParenth.Pop());
                        break;
                    case TokenType.NUMBER:
                        // '-' starts a number, so "-3" is a literal and subtraction is written
                        // "_". The invariant culture means "." is the decimal separator in every
                        // locale.
                        operands.Push(double.Parse(tok, CultureInfo.InvariantCulture));
                        numsOnStackForParenth.Push(numsOnStackForParenth.Pop()+1);
                        break;
                     case TokenType.VARIABLE:
                        // The whole token text, marker character included, is the key passed to
                        // the StatCalculator indexer.
                        operands.Push(lookupManager[tok]);
                        numsOnStackForParenth.Push(numsOnStackForParenth.Pop()+1);
                        break;
                    case TokenType.LOOKUP:
                        // The last operand is replaced by a looked-up value, so the counter does
                        // not change. With token "~xyz" after operand 2, the key is "xc2:yz".
                        operands.Push(lookupManager[tok[1] + "c" + operands.Pop().ToString(CultureInfo.InvariantCulture) + ":" + tok.Substring(2)]);
                        break;
                }
            }
            // At the end of input, every remaining operation whose trailing operands are present
            // is applied, innermost first.
            while (operators.Count != 0 && GetType(operators.Peek()[0]) == TokenType.FUNCTION &&
                KnownOperations[operators.Peek()].postNumbers == numsOnStackForParenth.Peek())
            {
                numsOnStackForParenth.Pop();
                numsOnStackForParenth.Push(numsOnStackForParenth.Pop() + 1 - KnownOperations[operators.Peek()].preNumbers);
                operands.Push(KnownOperations[operators.Pop()].f(operands));
            }
            r = null;
            // The result is the top operand, and any operands left beneath it are ignored.
            return operands.Peek();
        }

        /// <summary>
        /// A table entry: f consumes its arguments from the operand stack, and the counts tell the
        /// parser when f may run.
        /// </summary>
        private class Operation
        {
            public delegate double function(Stack<double> parameters);

            public function f;
            /// <summary>
            /// A higher value binds tighter; a pending operation is applied before an incoming one
            /// with an equal or lower value.
            /// </summary>
            public int priority;
            /// <summary>
            /// Operands taken from before the token: 1 for infix operators, 0 for prefix functions.
            /// </summary>
            public int preNumbers;
            /// <summary>
            /// Operands that must be completed after the token before it can run. RND needs 0, so
            /// it is applied as soon as the next operation arrives.
            /// </summary>
            public int postNumbers;

            public Operation(function f, int priority, int preNumbers, int postNumbers)
            {
                this.f = f;
                this.priority = priority;
                this.preNumbers = preNumbers;
                this.postNumbers = postNumbers;
            }
        }
        private enum TokenType { OPEN, CLOSE, FUNCTION, VARIABLE, NUMBER, LOOKUP};

        /// <summary>
        /// Any character not listed, letters included, is treated as the start of an operation name
        /// and looked up in KnownOperations.
        /// </summary>
        private static TokenType GetType(char c)
        {
            switch (c)
            {
                case '(':
                    return TokenType.OPEN;
                case ')':
                    return TokenType.CLOSE;
                case '-':
                case '.':
                case '0':
                case '1':
                case '2':
                case '3':
                case '4':
                case '5':
                case '6':
                case '7':
                case '8':
                case '9':
                    return TokenType.NUMBER;
                case '^':
                case '#':
                case '[':
                case '{':
                    return TokenType.VARIABLE;
                case '~':
                    return TokenType.LOOKUP;
                default:
                    return TokenType.FUNCTION;
            }
        }

        /// <summary>
        /// Used by DEF to scale the input before converting it to a multiplier.
        /// </summary>
        private static double DEFENSE_RATIO = 1.0/3.0;
        /// <summary>
        /// Exponent that SAV applies to its arctangent curve.
        /// </summary>
        private static double SAVE_POWER = 0.321928;
        private static int FUNCTION_PRIORITY = 400;
        private static int MULTIPLY_PRIORITY = 300;
        private static int ADDITION_PRIORITY = 200;
        private static int EQUALITY_PRIORITY = 100;
        private static int CONJUNCTION_PRIORITY = 0;

        /// <summary>
        /// BasicOperations reads the priority fields above. Static initializers run in textual
        /// order, so if this line moved above them, every operation would get priority 0.
        /// </summary>
        private static Dictionary<string, Operation> KnownOperations = BasicOperations();
        /// <summary>
        /// Set only while a seeded call is running; RND reads it.
        /// </summary>
        private static Random r = null;
        private static Dictionary<string, Operation> BasicOperations()
        {
            Dictionary<string, Operation> knownOperations = new Dictionary<string, Operation>();
            knownOperations.Add("+", new Operation((operands) =>
            {
                // Binary operations pop the right operand first, so "7 _ 2" gives 5, not -5.
                double a2 = operands.Pop();
                return operands.Pop() + a2;
            }, ADDITION_PRIORITY, 1,1));
            knownOperations.Add("_", new Operation((operands) =>
            {
                double a2 = operands.Pop();
                return operands.Pop() - a2;
            }, ADDITION_PRIORITY, 1, 1));
            knownOperations.Add("*", new Operation((operands) =>
            {
                double a2 = operands.Pop();
                return operands.Pop() * a2;
            }, MULTIPLY_PRIORITY, 1, 1));
            knownOperations.Add("/", new Operation((operands) =>
            {
                double a2 = operands.Pop();
                return operands.Pop() / a2;
            }, MULTIPLY_PRIORITY, 1, 1));
            knownOperations.Add("%", new Operation((operands) =>
            {
                double a2 = operands.Pop();
                return operands.Pop() % a2;
            }, MULTIPLY_PRIORITY, 1, 1));
            knownOperations.Add("EXP", new Operation((operands) =>
            {
                double a2 = operands.Pop();
                return Math.Pow(operands.Pop(), a2);
            }, FUNCTION_PRIORITY, 0, 2));
            knownOperations.Add("INT", new Operation((operands) =>
            {
                // The int cast truncates toward zero, so -2.7 becomes -2.
                return (int)operands.Pop();
            }, FUNCTION_PRIORITY, 0, 1));
            knownOperations.Add("ROUND", new Operation((operands) =>
            {
                // "ROUND ( x n )" rounds x to n decimals. Math.Round's default rounds halves to
                // even, so "ROUND ( 2.5 0 )" gives 2.
                int roundTo = (int)operands.Pop();
                return Math.Round(operands.Pop(), roundTo);
            }, FUNCTION_PRIORITY, 0, 2));
            knownOperations.Add("CEIL", new Operation((operands) =>
            {
                return Math.Ceiling(operands.Pop());
            }, FUNCTION_PRIORITY, 0, 1));
            knownOperations.Add("DEF", new Operation((operands) =>
            {
                double inVal = operands.Pop();
                // A positive x gives 1 / (1 + x / 3), for example 3 gives 0.5. Zero or a negative
                // x gives 1 - x / 3, for example -3 gives 2.
                if (inVal > 0)
                    return 1.0 / (1.0 + inVal * DEFENSE_RATIO);
                else
                    return 1.0 - inVal * DEFENSE_RATIO;
            }, FUNCTION_PRIORITY, 0, 1));
            knownOperations.Add("RND", new Operation((operands) =>
            {
                // Takes no operands and returns a value in [0, 1) from the seeded generator.
                return r.NextDouble();
            }, FUNCTION_PRIORITY, 0, 0));
            knownOperations.Add("MIN", new Operation((operands) =>
            {
                return Math.Min(operands.Pop(), operands.Pop());
            }, FUNCTION_PRIORITY, 0, 2));
            knownOperations.Add("MAX", new Operation((operands) =>
            {
                return Math.Max(operands.Pop(), operands.Pop());
            }, FUNCTION_PRIORITY, 0, 2));
            knownOperations.Add("SAV", new Operation((operands) =>
            {
                // Reuses "/" to pop b and a and form a / b. arctan(a / b - 1) / pi + 0.5 lies
                // between 0 and 1 and is exactly 0.5 when a equals b; that value is then raised to
                // SAVE_POWER.
                return Math.Pow( Math.Atan((KnownOperations["/"].f(operands) - 1)) / Math.PI + .5, SAVE_POWER);
            }, FUNCTION_PRIORITY, 0, 2));
            knownOperations.Add("<", new Operation((operands) =>
            {
                // The right operand is popped first, so this tests left < right: "2 < 3" gives 1.
                return operands.Pop() > operands.Pop() ? 1 : 0;
            }, EQUALITY_PRIORITY, 1, 1));
            knownOperations.Add(">", new Operation((operands) =>
            {
                return operands.Pop() < operands.Pop() ? 1 : 0;
            }, EQUALITY_PRIORITY, 1, 1));
            knownOperations.Add("==", new Operation((operands) =>
            {
                return operands.Pop() == operands.Pop() ? 1 : 0;
            }, EQUALITY_PRIORITY, 1, 1));
            knownOperations.Add("!=", new Operation((operands) =>
            {
                return operands.Pop() == operands.Pop() ? 0 : 1;
            }, EQUALITY_PRIORITY, 1, 1));
            knownOperations.Add("=<", new Operation((operands) =>
            {
                // "=<" means less than or equal and "=>" means greater than or equal; every
                // comparison yields 1 or 0.
                return operands.Pop() >= operands.Pop() ? 1 : 0;
            }, EQUALITY_PRIORITY, 1, 1));
            knownOperations.Add("=>", new Operation((operands) =>
            {
                return operands.Pop() <= operands.Pop() ? 1 : 0;
            }, EQUALITY_PRIORITY, 1, 1));
            knownOperations.Add("and", new Operation((operands) =>
            {
                double a2 = operands.Pop();
                double a1 = operands.Pop();
                // Gives 1 only when both operands are exactly 1, so "2 and 2" gives 0.
                return (a2 == 1 && a2 == a1) ? 1 : 0;
            }, CONJUNCTION_PRIORITY, 1, 1));
            knownOperations.Add("or", new Operation((operands) =>
            {
                // Any operands summing to at least 1 give 1, so "0.5 or 0.5" gives 1.
                return operands.Pop() + operands.Pop() >= 1 ? 1 : 0;
            }, CONJUNCTION_PRIORITY, 1, 1));
            knownOperations.Add("!", new Operation((operands) =>
            {
                // A prefix operator that yields 1 for any value other than exactly 1.
                return operands.Pop() == 1 ? 0 : 1;
            }, CONJUNCTION_PRIORITY, 0, 1));
            knownOperations.Add("?", new Operation((operands) =>
            {
                //this function needs to require the 
                //first to already be computed
                double second = operands.Pop();
                double third = operands.Pop();
                // "c ? a b" pops b, then a, then c, and gives a only when c is exactly 1. Priority
                // 0 makes comparisons such as "x < y" reduce before "?" is pushed.
                double first = operands.Pop();
                return first == 1 ? third : second;
            }, CONJUNCTION_PRIORITY, 1, 2));
            return knownOperations;
        }
    }
}
