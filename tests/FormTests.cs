using System.Windows.Forms;
using Program;
using Xunit;

public class FormTests
{
    [Fact]
    public void AdditionShowsSum()
    {
        Form1 form = new Form1();
        form.SpustAdd();
        Assert.Contains("Addition on card", form.Controls["okno"].Text);
    }
}
