using System.IO;
using System.Windows.Forms;
using WindowsFormsApplication14;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ViewerTests
{
    static readonly string Pdf = Path.Combine(@"c:\zaltano_update\", "Empresa", "A_0001.PDF");

    public ViewerTests()
    {
        File.WriteAllText("report.rpt", "");
        if (File.Exists(Pdf))
            File.Delete(Pdf);
    }

    static Form1 Show(params string[] args)
    {
        var form = new Form1(args);
        form.Show();
        Application.DoEvents();
        return form;
    }

    [Fact]
    public void ExportsThePdfWithTheGivenParametersAndStaysOpen()
    {
        var form = Show("report.rpt", "1234", "", "A/0001", "3", "Empresa", "Juan Perez");
        string pdf = File.ReadAllText(Pdf);
        Assert.Contains("(@Id_Agente_Asiento = 1234)", pdf);
        Assert.Contains("(@Id_Empresa = 3)", pdf);
        Assert.Contains("(@Nombre_Agente = Juan Perez)", pdf);
        Assert.True(form.Visible);
        form.Close();
    }

    [Fact]
    public void AnAgentIdThatIsNotANumberExportsNothing()
    {
        var form = Show("report.rpt", "x", "", "A/0001", "3", "Empresa", "Juan Perez");
        Assert.False(File.Exists(Pdf));
        Assert.True(form.Visible);
        form.Close();
    }
}
