using System;
using System.IO;
using Converge;

// Opens the dialogs of 002_Converge: Cidades (the choice is required while none has been saved),
// then Sobre, then Ajuda.
static class Program
{
    [STAThread]
    static void Main()
    {
        string saved = AppDomain.CurrentDomain.BaseDirectory + @"\cidades.xml";
        using (var cidades = new Cidades())
        {
            cidades.ShowDialog(!File.Exists(saved));
        }
        if (!File.Exists(saved))
        {
            return;
        }
        using (var sobre = new Sobre())
        {
            sobre.ShowDialog();
        }
        using (var ajuda = new Ajuda())
        {
            ajuda.ShowDialog();
        }
    }
}
