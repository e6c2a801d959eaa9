using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Program;
using Big = System.Numerics.BigInteger;

// One test at a time: every card call registers the same APDU channel.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives Form1 as a user does: its text boxes, its buttons, its output box.</summary>
static class Ui
{
    public static Form1 NewForm(string a = null, string b = null, string m = null)
    {
        Form1 form = new Form1();
        if (a != null) Box(form, "textBox1").Text = a;
        if (b != null) Box(form, "textBox2").Text = b;
        if (m != null) Box(form, "textBox3").Text = m;
        return form;
    }

    public static Control Box(Form1 form, string name)
    {
        return form.Controls[name];
    }

    public static Big Input(Form1 form, string name)
    {
        return Big.Parse(Box(form, name).Text);
    }

    /// <summary>The card's result and the verification, the two numbers in the output box.</summary>
    public static Big[] Results(Form1 form)
    {
        Big[] numbers = Regex.Matches(Box(form, "okno").Text, @"^\d+\r?$", RegexOptions.Multiline)
            .Cast<Match>().Select(match => Big.Parse(match.Value.Trim())).ToArray();
        Xunit.Assert.True(numbers.Length == 2, "card result and verification expected in: " + Box(form, "okno").Text);
        return numbers;
    }

    public static string[] Log(Form1 form, string field)
    {
        return (string[])typeof(Form1).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .GetValue(form);
    }

    /// <summary>Bits as the program reports them: whole bytes times 8.</summary>
    public static int ByteBits(Big value)
    {
        return (value.ToString("X").TrimStart('0').Length + 1) / 2 * 8;
    }

    /// <summary>
    /// Runs the action while a timer closes each message box it opens; returns their messages
    /// (Mono's message box keeps its text in msgbox_text).
    /// </summary>
    public static List<string> ClosingDialogs(Action action)
    {
        List<string> messages = new List<string>();
        using (Timer timer = new Timer { Interval = 20 })
        {
            timer.Tick += (sender, e) =>
            {
                foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
                {
                    FieldInfo text = dialog.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    messages.Add((string)text.GetValue(dialog));
                    dialog.Close();
                }
            };
            timer.Start();
            action();
        }
        return messages;
    }
}
