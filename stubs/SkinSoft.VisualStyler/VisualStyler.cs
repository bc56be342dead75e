// Stand-in for the commercial SkinSoft VisualStyler skinning library, which no registry serves.
// It holds only the members PatchProgram calls and skins nothing: LoadVisualStyle leaves the
// standard look in place. No licence object is ever made here, so Program's licence check stays
// in force.
namespace SkinSoft.VisualStyler
{
    public enum SkinMode { DirectX }

    public enum ShadowStyle { DropShadow }

    [System.Flags]
    public enum TargetControls { Forms = 1, ContainedControls = 2 }

    public class VisualStyler
    {
        public Licensing.VisualStylerLicense License { get; set; }
        public bool CustomBackgroundPaint { get; set; }
        public bool SkinSystemControls { get; set; }
        public bool SkinToggleButtons { get; set; }
        public bool SkinCommonDialogs { get; set; }
        public bool UseSystemFonts { get; set; }
        public string GlobalExcludeTag { get; set; }
        public string GlobalIncludeTag { get; set; }
        public Windows.ToolStripRenderStyle ToolStripStyle { get; set; }
        public bool HookSystemDrawing { get; set; }
        public bool HookVisualStyles { get; set; }
        public bool HookSystemColors { get; set; }
        public TargetControls TargetControls { get; set; }
        public SkinMode SkinMode { get; set; }
        public ShadowStyle ShadowStyle { get; set; }

        /// <summary>
        /// The real library draws the forms with the style file; this stand-in draws nothing.
        /// </summary>
        public void LoadVisualStyle(string file)
        {
        }
    }
}

namespace SkinSoft.VisualStyler.Licensing
{
    public class VisualStylerLicense
    {
    }
}

namespace SkinSoft.VisualStyler.Windows
{
    public enum ToolStripRenderStyle { Office2007 }
}
