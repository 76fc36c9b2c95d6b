namespace RenriNix.Desktop.DrawingTools
{
    /// <summary>
    /// The tools of the drawing canvas. The names are the SetToolCommand parameters of the window.
    /// None and Pointer draw nothing; Canal draws the pipe outline with its diameter label.
    /// </summary>
    public enum ToolType
    {
        None,
        Pointer,
        Line,
        Arrow,
        Rectangle,
        Ellipse,
        Text,
        Canal
    }
}
