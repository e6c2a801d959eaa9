using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Windows.Forms;
using PelneLia.Client;
using Program;
using SmartCard.Runtime.Remoting.Channels.APDU;
using Xunit;
using Big = System.Numerics.BigInteger;

/// <summary>The jobs, through Form1, ClientApp, the APDU channel stand-in and the card stand-in.</summary>
public class FormTests
{
    // Each operation with the numbers the window opens with; a and b swapped for subtraction.
    [Fact]
    public void AdditionShowsSumModMAndLogsTheRun()
    {
        Form1 form = Ui.NewForm();
        Big a = Ui.Input(form, "textBox1"), b = Ui.Input(form, "textBox2"), m = Ui.Input(form, "textBox3");

        form.SpustAdd();

        // Both entries must equal (a + b) mod m.
        Assert.Equal(new[] { (a + b) % m, (a + b) % m }, Ui.Results(form));
        // i_row starts at 2 and one successful run moves it to 3. The run's log entries sit at
        // index 2, so the k-th run is logged at index k + 1.
        Assert.Equal(3, form.i_row);
        Assert.Equal("Add", Ui.Log(form, "metoda")[2]);
        Assert.Equal(new[] { Ui.ByteBits(a), Ui.ByteBits(b), Ui.ByteBits(m) }.Select(n => n.ToString()),
            new[] { Ui.Log(form, "lena")[2], form.lenb[2], form.lenm[2] });
        // The time shown in cas_lb must be the same text as the logged time, and it must be a
        // non-negative integer.
        Assert.Equal(Ui.Box(form, "cas_lb").Text, form.caspole[2]);
        Assert.True(int.Parse(form.caspole[2]) >= 0);
    }

    [Fact]
    public void SubtractionOfLargerBShowsDifferenceModM()
    {
        Form1 defaults = Ui.NewForm();
        // Swapping the default a and b gives a < b, so the subtraction has to wrap around mod m.
        Form1 form = Ui.NewForm(Ui.Box(defaults, "textBox2").Text, Ui.Box(defaults, "textBox1").Text);
        Big a = Ui.Input(form, "textBox1"), b = Ui.Input(form, "textBox2"), m = Ui.Input(form, "textBox3");
        Assert.True(a < b);

        form.SpustSubs();

        // BigInteger's % keeps the sign of the dividend, so adding m once gives the residue in [0,
        // m). For example, with a = 3, b = 5 and m = 7: -2 % 7 = -2, then +7 gives 5, and 5 % 7 =
        // 5.
        Big expected = ((a - b) % m + m) % m;
        Assert.Equal(new[] { expected, expected }, Ui.Results(form));
    }

    [Fact]
    public void RsaTunnelShowsProductModM()
    {
        AssertProduct(form => form.SpustRSAtunel());
    }

    [Fact]
    public void SchoolbookShowsProductModM()
    {
        AssertProduct(form => form.SpustSchoolbook());
    }

    [Fact]
    public void CombaShowsProductModM()
    {
        AssertProduct(form => form.SpustComba());
    }

    static void AssertProduct(Action<Form1> run)
    {
        Form1 form = Ui.NewForm();
        Big a = Ui.Input(form, "textBox1"), b = Ui.Input(form, "textBox2"), m = Ui.Input(form, "textBox3");
        run(form);
        Assert.Equal(new[] { a * b % m, a * b % m }, Ui.Results(form));
    }

    [Fact]
    public void ExponentiationShowsPowerModM()
    {
        Form1 form = Ui.NewForm();
        Big a = Ui.Input(form, "textBox1"), b = Ui.Input(form, "textBox2"), m = Ui.Input(form, "textBox3");

        form.SpustEx();

        Assert.Equal(new[] { Big.ModPow(a, b, m), Big.ModPow(a, b, m) }, Ui.Results(form));
    }

    public static IEnumerable<object[]> Operands()
    {
        // m = 2^1024 - 105 is a 1024-bit modulus, and both operands lie just below it.
        Big m = Big.Pow(2, 1024) - 105;
        yield return new object[] { (m - 1).ToString(), (m - 2).ToString(), m.ToString() };
        // a < b, where modulus + a passes 1024 bits.
        yield return new object[] { (m - 2).ToString(), (m - 1).ToString(), m.ToString() };
        Random random = new Random(1024);
        foreach (int bits in new[] { 8, 64, 1016, 1024 })
        {
            Func<Big> next = () =>
            {
                // The array has bits/8 + 1 bytes and its top byte is zero, so the number is
                // non-negative. Setting 0x80 in byte bits/8 - 1 makes it exactly `bits` bits long;
                // for bits = 8 the value lies in 128..255.
                byte[] bytes = new byte[bits / 8 + 1];
                random.NextBytes(bytes);
                bytes[bits / 8 - 1] |= 0x80;
                bytes[bits / 8] = 0;
                return new Big(bytes);
            };
            // The arguments are evaluated left to right: a, then b, then an odd modulus. The fixed
            // seed 1024 gives the same operands on every run.
            yield return new object[] { next().ToString(), next().ToString(), (next() | 1).ToString() };
        }
    }

    [Theory]
    [MemberData(nameof(Operands))]
    public void EveryOperationOnTheCardEqualsItsVerificationAndTheTrueValue(string a, string b, string m)
    {
        Form1 form = Ui.NewForm(a, b, m);
        Big x = Big.Parse(a), y = Big.Parse(b), n = Big.Parse(m);
        var runs = new[] {
            Tuple.Create<Action, Big>(form.SpustAdd, (x + y) % n),
            Tuple.Create<Action, Big>(form.SpustSubs, ((x - y) % n + n) % n),
            Tuple.Create<Action, Big>(form.SpustRSAtunel, x * y % n),
            Tuple.Create<Action, Big>(form.SpustSchoolbook, x * y % n),
            Tuple.Create<Action, Big>(form.SpustComba, x * y % n),
            Tuple.Create<Action, Big>(form.SpustEx, Big.ModPow(x, y, n)) };
        // All six operations run in turn on one form, so each must leave the form ready for the
        // next.
        foreach (var run in runs)
        {
            run.Item1();
            Assert.Equal(new[] { run.Item2, run.Item2 }, Ui.Results(form));
        }
    }

    [Fact]
    public void InputThatIsNoNumberOrOver128BytesIsRefusedBeforeTheCard()
    {
        // 2^1024 needs 129 bytes. 2^1024 - 1 fits exactly in 128 bytes and must pass ControlLen
        // without any dialog. "0" is refused with the same message as "12x".
        string over128Bytes = Big.Pow(2, 1024).ToString();
        string largest = (Big.Pow(2, 1024) - 1).ToString();
        string badFormat = "Bad format of numbers in input, please check the numbers.";
        foreach (var refused in new[] { Tuple.Create("12x", badFormat), Tuple.Create("0", badFormat),
            Tuple.Create(over128Bytes, "Too long numbers in input, please reduce the bit-lenght under 1024 bits.") })
        {
            Form1 form = Ui.NewForm(a: refused.Item1);
            Assert.Equal(new[] { refused.Item2 }, Ui.ClosingDialogs(form.SpustAdd));
            // An empty output box together with i_row still at 2 shows that nothing reached the
            // card or the log.
            Assert.Equal("", Ui.Box(form, "okno").Text);
            Assert.Equal(2, form.i_row);
        }
        Assert.Empty(Ui.ClosingDialogs(() => Assert.True(Ui.NewForm().ControlLen(largest))));
    }

    /// <summary>Presses Export to Excel and returns the lines of the file written.</summary>
    static string[] Export(Form1 form)
    {
        // A fresh folder becomes the current directory because the export file is expected there
        // under its bare name. The old directory is restored and the folder deleted in finally.
        string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(folder);
        string before = Environment.CurrentDirectory;
        Environment.CurrentDirectory = folder;
        try
        {
            Ui.ClosingDialogs(((Button)Ui.Box(form, "export_btn")).PerformClick);
            return File.ReadAllLines(Path.Combine(folder, "MeasurementMAOLibNETSmartCard.xls"));
        }
        finally
        {
            Environment.CurrentDirectory = before;
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void ExportToExcelWritesEveryRunOnSheetOneAndInItsBlockOnSheetTwo()
    {
        Form1 form = Ui.NewForm();
        form.Show();
        form.SpustAdd();
        form.SpustComba();
        form.SpustEx();

        string[] lines = Export(form);
        form.Close();

        // The first sheet's layout is its name, then a heading row that Skip(2) passes over, then
        // one row per run up to the line "Sheet2".
        int sheet2 = Array.IndexOf(lines, "Sheet2");
        Assert.Equal("Sheet1", lines[0]);
        string[] runs = lines.Skip(2).Take(sheet2 - 2).ToArray();
        Assert.Equal(new[] { "Add", "comba", "Ex" }, runs.Select(r => r.Split('\t')[0]));
        // Each run row holds the method, the lengths of a, b and m, and the time.
        Assert.Equal(string.Join("\t", "Add", Ui.Log(form, "lena")[2], form.lenb[2], form.lenm[2], form.caspole[2]), runs[0]);

        // The second sheet's first row holds the block titles, and firstRow is its third row.
        // Within a block, lenm lies three columns and the time four columns after the title's
        // index. The indexes 2, 3 and 4 of the logs follow the order of the runs.
        string[] blocks = lines[sheet2 + 1].Split('\t');
        string[] firstRow = lines[sheet2 + 3].Split('\t');
        foreach (var block in new[] { Tuple.Create("Addition", 2), Tuple.Create("Comba", 3), Tuple.Create("Exponentiation", 4) })
        {
            int column = Array.IndexOf(blocks, block.Item1) + 1;
            Assert.Equal(form.caspole[block.Item2], firstRow[column + 3]);
            Assert.Equal(form.lenm[block.Item2], firstRow[column + 2]);
        }
        // The second sheet ends after that row, and an empty Sheet3 follows as the third default
        // sheet.
        Assert.Equal("Sheet3", lines[sheet2 + 4]);
    }

    [Fact]
    public void ExportTakesAFullLogAndLaterRunsAndAddsTheSecondSheetToAOneSheetWorkbook()
    {
        Form1 form = Ui.NewForm();
        form.Show();
        // 98 runs fill log indexes 2 through 99, and all 98 must be exported.
        for (int run = 0; run < 98; run++)
            form.SpustAdd();
        Assert.Equal(98, Export(form).Count(line => line.StartsWith("Add\t")));

        form.SpustAdd();
        // The stub keeps SheetsInNewWorkbook static, so setting it on this separate Application
        // also reaches the form's own. With one sheet, the export must add Sheet2 itself. The
        // value is put back to 3 in finally for the other tests.
        Microsoft.Office.Interop.Excel.Application excel = new Microsoft.Office.Interop.Excel.Application();
        excel.SheetsInNewWorkbook = 1;
        string[] lines;
        try
        {
            lines = Export(form);
        }
        finally
        {
            excel.SheetsInNewWorkbook = 3;
        }
        form.Close();
        Assert.Equal(new[] { "Sheet1", "Sheet2" }, lines.Where(line => line.StartsWith("Sheet")));
        Assert.Equal(99, lines.Count(line => line.StartsWith("Add\t")));
        // The 99th run, made after the first export, is logged at caspole[100]. On the last line
        // its time sits in column index 28.
        Assert.Equal(form.caspole[100], lines.Last().Split('\t')[28]);
    }

    [Fact]
    public void AnOperationWithoutACardReleasesTheReaderForTheNextOne()
    {
        Form1 form = Ui.NewForm();
        // With this static set to false, every operation fails at the reader; the finally block
        // restores it.
        APDUClientChannel.CardInReader = false;
        try
        {
            foreach (Action run in new Action[] { form.SpustAdd, form.SpustSubs, form.SpustRSAtunel, form.SpustSchoolbook, form.SpustComba, form.SpustEx })
            {
                run();
                // Each operation reports the failure text in okno instead of throwing.
                Assert.StartsWith("Smart card/card reader exception", Ui.Box(form, "okno").Text);
            }
            Assert.Throws<RemotingException>(() => new ClientApp().GetRandom());
        }
        finally
        {
            APDUClientChannel.CardInReader = true;
        }
        // Oversized input passed straight to FastAdd skips the form's checks and throws
        // IndexOutOfRangeException. GetRandom and SpustAdd still work afterwards, so neither kind
        // of failure keeps the reader held.
        Assert.Throws<IndexOutOfRangeException>(() => new ClientApp().FastAdd(Big.Pow(2, 1024).ToString(), "1", "7"));

        Assert.StartsWith("Random: ", new ClientApp().GetRandom());
        form.SpustAdd();
        Assert.Equal(2, Ui.Results(form).Length);
    }

    [Fact]
    public void AboutSwShowsTheNameAndTheSponsorshipLines()
    {
        Form1 form = Ui.NewForm();
        form.Show();
        ToolStripMenuItem menu = (ToolStripMenuItem)((MenuStrip)Ui.Box(form, "menuStrip1")).Items[0];

        // Exactly one dialog must appear, and its text must include the product name and the texts
        // of label8 and label11.
        string about = Ui.ClosingDialogs(menu.DropDownItems["aboutSWToolStripMenuItem"].PerformClick).Single();

        Assert.Contains("Modular Arithmetic Library for .NET Cards", about);
        Assert.Contains(Ui.Box(form, "label8").Text, about);
        Assert.Contains(Ui.Box(form, "label11").Text, about);
        form.Close();
    }
}
