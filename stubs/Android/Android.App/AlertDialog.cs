// Stand-in for Android's android.app.AlertDialog: Show prints the dialog on standard output and a
// line typed on standard input answers it (see ConsoleDialogs). Button handlers and clicks run on
// the game's thread.
using System;
using System.Collections.Generic;
using System.Text;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    /// <summary>
    /// A dialog with a title, a view and up to two buttons. With a text field in its view, the
    /// typed line becomes the field's text and presses the positive button; otherwise the line is
    /// the number or label of a choice: a clickable view inside the dialog, or a button.
    /// </summary>
    public class AlertDialog : Java.Lang.Object
    {
        private readonly string title;
        private readonly View view;
        private readonly string positiveText;
        private readonly EventHandler positiveHandler;
        private readonly string negativeText;
        private readonly EventHandler negativeHandler;

        private AlertDialog(Builder builder)
        {
            title = builder.Title;
            view = builder.View;
            positiveText = builder.PositiveText;
            positiveHandler = builder.PositiveHandler;
            negativeText = builder.NegativeText;
            negativeHandler = builder.NegativeHandler;
        }

        public bool IsShowing { get; private set; }

        public void Dismiss()
        {
            IsShowing = false;
            ConsoleDialogs.Forget(this);
        }

        /// <summary>
        /// The dialog as printed: title, the text of each view, and either the text field or the
        /// numbered choices.
        /// </summary>
        internal string Describe()
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine("--- " + (string.IsNullOrEmpty(title) ? "Dialog" : title) + " ---");

            EditText field = null;
            List<Choice> choices = new List<Choice>();
            DescribeView(view, text, ref field, choices);

            if (field != null)
            {
                if (positiveText != null)
                {
                    text.AppendLine("Type the text and press Enter to choose " + positiveText + ".");
                }
                else
                {
                    text.AppendLine("Type the text and press Enter.");
                }
            }
            else
            {
                AddButtons(choices);
                for (int i = 0; i < choices.Count; i++)
                {
                    text.AppendLine((i + 1) + ") " + choices[i].Label);
                }

                text.AppendLine("Type a number or a label and press Enter.");
            }

            return text.ToString();
        }

        /// <summary>
        /// Answers the dialog with one typed line. Called on the console reader thread; the press
        /// itself runs on the game's thread.
        /// </summary>
        internal void Answer(string line)
        {
            EditText field = null;
            List<Choice> choices = new List<Choice>();
            DescribeView(view, new StringBuilder(), ref field, choices);

            if (field != null)
            {
                Microsoft.Xna.Framework.GameThread.PostOrRun(delegate
                {
                    if (IsShowing)
                    {
                        field.Text = line;
                        if (positiveText != null)
                        {
                            PressButton(positiveHandler);
                        }
                    }
                });
                return;
            }

            AddButtons(choices);
            string answer = line.Trim();
            Choice chosen = null;
            int number;
            if (int.TryParse(answer, out number) && number >= 1 && number <= choices.Count)
            {
                chosen = choices[number - 1];
            }
            else
            {
                chosen = choices.Find(c => string.Equals(c.Label.Trim(), answer, StringComparison.OrdinalIgnoreCase));
            }

            if (chosen == null)
            {
                Console.Out.WriteLine("\"" + answer + "\" is not one of the choices.");
                ConsoleDialogs.Ask(this);
                return;
            }

            Microsoft.Xna.Framework.GameThread.PostOrRun(delegate
            {
                if (IsShowing)
                {
                    chosen.Press();
                }
            });
        }

        private void Show()
        {
            IsShowing = true;
            ConsoleDialogs.Ask(this);
        }

        /// <summary>
        /// Presses a dialog button: its handler runs, then the dialog closes, as on Android.
        /// </summary>
        private void PressButton(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }

            Dismiss();
        }

        /// <summary>
        /// Clicks a view inside the dialog. The dialog stays open unless the click closes it, and
        /// then it is asked again.
        /// </summary>
        private void ClickView(View clicked)
        {
            clicked.PerformClick();
            if (IsShowing)
            {
                ConsoleDialogs.Ask(this);
            }
        }

        private void AddButtons(List<Choice> choices)
        {
            if (positiveText != null)
            {
                choices.Add(new Choice(positiveText, () => PressButton(positiveHandler)));
            }

            if (negativeText != null)
            {
                choices.Add(new Choice(negativeText, () => PressButton(negativeHandler)));
            }
        }

        private void DescribeView(View current, StringBuilder text, ref EditText field, List<Choice> choices)
        {
            if (current == null)
            {
                return;
            }

            TextView textView = current as TextView;
            if (current is EditText edit)
            {
                text.AppendLine("Text field: " + edit.Text);
                if (field == null)
                {
                    field = edit;
                }
            }
            else if (current.HasClickListener)
            {
                View clicked = current;
                choices.Add(new Choice(textView != null ? textView.Text ?? string.Empty : "(button)", () => ClickView(clicked)));
            }
            else if (textView != null)
            {
                text.AppendLine(textView.Text);
            }

            if (current is ViewGroup group)
            {
                foreach (View child in group.Children)
                {
                    DescribeView(child, text, ref field, choices);
                }
            }
        }

        /// <summary>
        /// Collects the dialog's parts; Show builds the dialog and shows it.
        /// </summary>
        public class Builder
        {
            public Builder(Context context)
            {
            }

            internal string Title { get; private set; }

            internal View View { get; private set; }

            internal string PositiveText { get; private set; }

            internal EventHandler PositiveHandler { get; private set; }

            internal string NegativeText { get; private set; }

            internal EventHandler NegativeHandler { get; private set; }

            public Builder SetTitle(string title)
            {
                Title = title;
                return this;
            }

            public Builder SetView(View view)
            {
                View = view;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler handler)
            {
                PositiveText = text;
                PositiveHandler = handler;
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler handler)
            {
                NegativeText = text;
                NegativeHandler = handler;
                return this;
            }

            public AlertDialog Show()
            {
                AlertDialog dialog = new AlertDialog(this);
                dialog.Show();
                return dialog;
            }
        }

        /// <summary>
        /// One answer the console can give: a label and what choosing it does.
        /// </summary>
        private sealed class Choice
        {
            public Choice(string label, Action press)
            {
                Label = label;
                Press = press;
            }

            public string Label { get; }

            public Action Press { get; }
        }
    }
}
