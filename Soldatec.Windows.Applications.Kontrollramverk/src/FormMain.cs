using Microsoft.Extensions.DependencyInjection;
using Soldatec.Radar.Arkis.Client;

namespace Soldatec.Windows.Applications.Kontrollramverk;

/// <summary>
/// The wizard window: the workflow choice, one tree node per step and the panel showing the
/// current step's control. Each step's work runs in Engine when the step's Next button is pressed.
/// </summary>
public class FormMain : Form
{
    /// <summary>
    /// Needs a key for every Kramsteg, since InitializeComponent makes one tree node per value from
    /// this table.
    /// </summary>
    private static readonly Dictionary<Kramsteg, string> Stegnamn = new()
    {
        [Kramsteg.Start] = "Välj leverans",
        [Kramsteg.Grundkontroll] = "Grundkontroll",
        [Kramsteg.Forkonverteringskontroll] = "Förkonverteringskontroll",
        [Kramsteg.Konvertering] = "Konvertering",
        [Kramsteg.Leveranskontroll] = "Leveranskontroll",
        [Kramsteg.InfogaTjansteanteckningar] = "Tjänsteanteckning",
        [Kramsteg.ImportTillLeveransDB] = "Import till leveransdatabas",
        [Kramsteg.ImportTillArkis] = "Import till Arkis",
        [Kramsteg.ArkiveringOriginal] = "Arkivering original",
        [Kramsteg.ArkiveringNormaliserat] = "Arkivering normaliserat"
    };

    /// <summary>
    /// Needs a key for every Kramsteg that VisaSteg can show; a missing key throws
    /// KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<Kramsteg, string> Beskrivningar = new()
    {
        [Kramsteg.Start] = "Välj arbetsflöde och den leveransmapp som ska behandlas.",
        [Kramsteg.Grundkontroll] = "Grundkontrollen läser metadata, kontrollerar checksummor, metadata och att filerna i 'o'-mappen stämmer med metadata.",
        [Kramsteg.Forkonverteringskontroll] = "Förkonverteringskontrollen gör teckenanalys och fältkontroll av flatfilerna inför konverteringen.",
        [Kramsteg.Konvertering] = "Konverteringen skriver flatfilerna i normaliserat format till mappen 'n'.",
        [Kramsteg.Leveranskontroll] = "Leveranskontrollen kontrollerar flatfiler, XML-filer och PDF-filer i paketet som ska arkiveras.",
        [Kramsteg.InfogaTjansteanteckningar] = "Välj en eventuell tjänsteanteckning (XHTML) som ska infogas i PREMIS vid arkiveringen.",
        [Kramsteg.ImportTillLeveransDB] = "Välj om flatfilerna ska importeras till en ny leveransdatabas.",
        [Kramsteg.ImportTillArkis] = "Importera leveransen till Arkis.",
        [Kramsteg.ArkiveringOriginal] = "Arkivering av originalpaketet: filer, arbetslogg, ADDML, PREMIS och METS skrivs till ett SIP.",
        [Kramsteg.ArkiveringNormaliserat] = "Arkivering av det normaliserade paketet: filer, arbetslogg, ADDML, PREMIS och METS skrivs till ett SIP."
    };

    private const string KompletteringsBeskrivning = "Komplettera leveransens metadata.";

    private readonly IRadarArkisClient radarArkisClient;
    private Label lblFlode;
    private ComboBox cbxFlode;
    private TreeView tvSteg;
    private ImageList imlSteg;
    private Panel pnlSteg;
    private StegStart stegStart;
    private StegVanligt stegVanligt;
    private StegTjansteanteckning stegTjansteanteckning;
    private StegImport stegImport;
    private StegArkisImport stegArkisImport;
    private StegKompletteraMetadata stegKompletteraMetadata;
    private StegKontrollMall aktuellKontroll;

    public Kramsteg AktuelltSteg { get; private set; }

    public FormMain(IServiceProvider serviceProvider)
    {
        // Creates pnlSteg, which SkapaSteg fills, so it must come first.
        InitializeComponent();
        radarArkisClient = serviceProvider.GetService<IRadarArkisClient>();
        Engine.Init(serviceProvider);
        SkapaSteg();
    }

    /// <summary>
    /// Gives every step a new control, so a run started with Home finds no input of the last one.
    /// The old controls are disposed after the Home button's click has returned.
    /// </summary>
    private void SkapaSteg()
    {
        // Copied to a list first, so removing controls does not change the collection being
        // enumerated.
        foreach (Control gammal in pnlSteg.Controls.Cast<Control>().ToList())
        {
            pnlSteg.Controls.Remove(gammal);
            BeginInvoke(new Action(gammal.Dispose));
        }
        stegStart = new();
        stegVanligt = new();
        stegTjansteanteckning = new();
        stegImport = new();
        stegArkisImport = new();
        stegKompletteraMetadata = new();
        foreach (StegKontrollMall steg in new StegKontrollMall[] { stegStart, stegVanligt, stegTjansteanteckning, stegImport, stegArkisImport, stegKompletteraMetadata })
        {
            steg.NastaSteg = OnNasta;
            steg.ProcessOmstart = OnOmstart;
            steg.Visible = false;
            pnlSteg.Controls.Add(steg);
        }
    }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        TraceInitializer.InitializeTrace();
        if (!Constants.IsMyndighetsKRAM)
        {
            if (!Globals.EndastImportTillLeveransdatabas)
            {
                // Only the Arkis steps and the project lookup use this client, and none of them
                // runs when only importing to the delivery database.
                radarArkisClient.InitializeClient();
            }
            string fel;
            try
            {
                fel = LoginHelper.LogIn() ? null : LoginHelper.ErrorMessage;
            }
            catch (System.Security.SecurityException ex)
            {
                fel = ex.Message;
            }
            if (fel != null)
            {
                GuiHelper.ShowStop(fel, "Inloggning");
                // Closing is posted to run after OnLoad has returned rather than from inside it.
                BeginInvoke(new Action(Close));
                return;
            }
        }
        Text = Constants.AppName + " " + Globals.Version + " - " + LoginHelper.FullName;
    }

    protected override void OnShown(EventArgs e)
    {
        base.OnShown(e);
        VisaSteg(Kramsteg.Start, stegStart);
    }

    private StegKontrollMall KontrollFor(Kramsteg steg)
    {
        switch (steg)
        {
            case Kramsteg.Start: return stegStart;
            case Kramsteg.InfogaTjansteanteckningar: return stegTjansteanteckning;
            case Kramsteg.ImportTillLeveransDB: return stegImport;
            case Kramsteg.ImportTillArkis: return stegArkisImport;
            default: return stegVanligt;
        }
    }

    private void VisaSteg(Kramsteg steg, StegKontrollMall kontroll)
    {
        // Set before the tree node is selected, because BeforeSelect lets through only the node of
        // AktuelltSteg.
        AktuelltSteg = steg;
        // stegVanligt serves several steps, so the shown control may be the one already visible
        // and is not hidden then.
        if (aktuellKontroll != null && aktuellKontroll != kontroll)
        {
            aktuellKontroll.Visible = false;
        }
        // The completion control is shown under the Start step, so it takes its own text and not
        // Start's.
        kontroll.Stegbeskrivning = kontroll == stegKompletteraMetadata ? KompletteringsBeskrivning : Beskrivningar[steg];
        kontroll.AktiveraNastaKnapp();
        // No delivery is chosen on the start control, so it gets no Excel button.
        if (kontroll != stegStart)
        {
            kontroll.ExcelButtonVisible = Engine.IsExcelLeverans;
        }
        (kontroll as StegVanligt)?.AktiveraLoggKnapp();
        aktuellKontroll = kontroll;
        kontroll.Visible = true;
        // The node index is the enum value, which holds only while the values run 0, 1, 2 … in the
        // order of InitializeComponent.
        tvSteg.SelectedNode = tvSteg.Nodes[(int)steg];
        // The workflow can be changed only on the start control, not while completing metadata,
        // because the chosen folder's package has already taken the workflow.
        cbxFlode.Enabled = steg == Kramsteg.Start && kontroll == stegStart;
        if (kontroll == stegStart)
        {
            stegStart.OppnaDropdown();
        }
    }

    private void OnNasta()
    {
        bool ok;
        if (aktuellKontroll == stegKompletteraMetadata)
        {
            ok = Engine.KompletteraMetadata(stegKompletteraMetadata.Leveransoverenskommelse, stegKompletteraMetadata.Diarienummer, stegKompletteraMetadata.Projektkod, stegKompletteraMetadata.BatchID);
        }
        else
        {
            ok = KorSteg(AktuelltSteg);
        }

        var nod = tvSteg.Nodes[(int)AktuelltSteg];
        // For the completion control this marks the Start node.
        nod.ImageIndex = nod.SelectedImageIndex = ok ? NodeImages.Ok : NodeImages.Error;
        if (!ok)
        {
            // Only the control steps stop the wizard; an input step can be run again with new values.
            if (aktuellKontroll == stegVanligt)
            {
                aktuellKontroll.AvaktiveraNastaKnapp();
            }
            GuiHelper.ShowStop(Engine.ErrorMessage, "Kan inte fortsätta");
            return;
        }

        // Checked only after the start control, so Next on the completion control goes on to the
        // following step.
        if (aktuellKontroll == stegStart && Engine.BehoverKomplettering)
        {
            VisaSteg(Kramsteg.Start, stegKompletteraMetadata);
            return;
        }

        // The next step is the lowest Kramsteg above the current one that applies, so the enum
        // order is the wizard order.
        var nasta = Enum.GetValues(typeof(Kramsteg)).Cast<Kramsteg>().Where(s => s > AktuelltSteg && Engine.ArAktuellt(s)).ToList();
        // No step is left: Next is disabled and only a restart goes on.
        if (nasta.Count == 0)
        {
            aktuellKontroll.AvaktiveraNastaKnapp();
            MessageBox.Show("Alla steg för leveransen är klara.", Constants.AppName);
            return;
        }
        VisaSteg(nasta[0], KontrollFor(nasta[0]));
    }

    private bool KorSteg(Kramsteg steg)
    {
        switch (steg)
        {
            case Kramsteg.Grundkontroll: return Engine.KorGrundkontroll();
            case Kramsteg.Forkonverteringskontroll: return Engine.KorForkonverteringskontroll();
            case Kramsteg.Konvertering: return Engine.KorKonvertering();
            case Kramsteg.Leveranskontroll: return Engine.KorLeveranskontroll();
            case Kramsteg.InfogaTjansteanteckningar: return Engine.SattTjansteanteckning(stegTjansteanteckning.Tjansteanteckning);
            case Kramsteg.ImportTillLeveransDB: return Engine.ImporteraTillLeveransDB(stegImport.ValtAttSkapaNyDb);
            case Kramsteg.ImportTillArkis: return Engine.ImporteraTillArkis(stegArkisImport.IngenAtgard, stegArkisImport.SystemetsReferenskod, stegArkisImport.AccessionensReferenskod);
            case Kramsteg.ArkiveringOriginal: return Engine.Arkivera(true);
            case Kramsteg.ArkiveringNormaliserat: return Engine.Arkivera(false);
            default: return true;
        }
    }

    private void OnOmstart()
    {
        // Reset leaves Flode as it is, matching the combo box, which keeps its selection.
        Engine.Reset();
        SkapaSteg();
        foreach (TreeNode nod in tvSteg.Nodes)
        {
            nod.ImageIndex = nod.SelectedImageIndex = NodeImages.Empty;
        }
        VisaSteg(Kramsteg.Start, stegStart);
    }

    private void cbxFlode_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The combo box items must be in the order of the Flodestyp values.
        Engine.Flode = (Flodestyp)cbxFlode.SelectedIndex;
    }

    /// <summary>
    /// One tree node per Kramsteg in enum order; BeforeSelect cancels every selection but the
    /// current step's node, so clicking the tree never moves the wizard.
    /// </summary>
    private void InitializeComponent()
    {
        this.lblFlode = new Label();
        this.cbxFlode = new ComboBox();
        this.tvSteg = new TreeView();
        this.imlSteg = new ImageList();
        this.pnlSteg = new Panel();
        this.SuspendLayout();
        // 
        // lblFlode
        // 
        this.lblFlode.AutoSize = true;
        this.lblFlode.Location = new System.Drawing.Point(12, 15);
        this.lblFlode.Text = "Arbetsflöde:";
        // 
        // cbxFlode
        // 
        this.cbxFlode.DropDownStyle = ComboBoxStyle.DropDownList;
        this.cbxFlode.Items.AddRange(new object[] { "Kontroll, konvertering och arkivering", "Endast arkivering", "Dissemination" });
        this.cbxFlode.Location = new System.Drawing.Point(100, 12);
        this.cbxFlode.Name = "cbxFlode";
        this.cbxFlode.SelectedIndex = (int)Flodestyp.KontrollKonverteringArkivering;
        this.cbxFlode.Size = new System.Drawing.Size(300, 24);
        this.cbxFlode.SelectedIndexChanged += new System.EventHandler(this.cbxFlode_SelectedIndexChanged);
        // 
        // imlSteg
        // 
        this.imlSteg.ImageSize = new System.Drawing.Size(16, 16);
        this.imlSteg.Images.Add(new Bitmap(16, 16));
        this.imlSteg.Images.Add(new Bitmap(16, 16));
        this.imlSteg.Images.Add(new Bitmap(16, 16));
        // 
        // tvSteg
        // 
        this.tvSteg.HideSelection = false;
        this.tvSteg.ImageList = this.imlSteg;
        this.tvSteg.Location = new System.Drawing.Point(12, 45);
        this.tvSteg.Name = "tvSteg";
        this.tvSteg.Size = new System.Drawing.Size(220, 300);
        foreach (Kramsteg steg in Enum.GetValues(typeof(Kramsteg)))
        {
            this.tvSteg.Nodes.Add(new TreeNode(Stegnamn[steg], NodeImages.Empty, NodeImages.Empty));
        }
        this.tvSteg.BeforeSelect += (s, e) => e.Cancel = e.Node.Index != (int)this.AktuelltSteg;
        // 
        // pnlSteg
        // 
        this.pnlSteg.Location = new System.Drawing.Point(240, 45);
        this.pnlSteg.Name = "pnlSteg";
        this.pnlSteg.Size = new System.Drawing.Size(704, 300);
        // 
        // FormMain
        // 
        this.ClientSize = new System.Drawing.Size(956, 357);
        this.Controls.Add(this.lblFlode);
        this.Controls.Add(this.cbxFlode);
        this.Controls.Add(this.tvSteg);
        this.Controls.Add(this.pnlSteg);
        this.FormBorderStyle = FormBorderStyle.FixedSingle;
        this.MaximizeBox = false;
        this.Name = "FormMain";
        this.StartPosition = FormStartPosition.CenterScreen;
        this.Text = Constants.AppName;
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
