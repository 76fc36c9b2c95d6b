using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace RenriNix.Desktop.DrawingTools
{
    /// <summary>
    /// Canvas laid over a frozen video frame. Each press-drag-release with a drawing tool adds one
    /// shape in the current colour and line width; Undo and Redo take shapes off and put them back.
    /// ExportImage burns the shapes into the frame, so the canvas must cover the frame exactly.
    /// </summary>
    public class DrawingCanvas : Canvas
    {
        /// <summary>
        /// Default width 1. The width also sets the text font size and the arrow head length.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty =
            DependencyProperty.Register(nameof(LineWidth), typeof(double), typeof(DrawingCanvas), new PropertyMetadata(1d));

        /// <summary>
        /// Default colour red. Each shape gets a new brush from the colour at its press, so
        /// changing the colour later leaves drawn shapes as they are.
        /// </summary>
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register(nameof(Color), typeof(Color), typeof(DrawingCanvas), new PropertyMetadata(Colors.Red));

        /// <summary>
        /// Shapes taken off by Undo, with the newest on top. The stack is emptied whenever a new
        /// shape is started.
        /// </summary>
        private readonly Stack<UIElement> _redo = new Stack<UIElement>();
        /// <summary>
        /// The shape following the current drag. It is null when no drag is in progress and while a
        /// text box is being typed.
        /// </summary>
        private FrameworkElement _shape;
        private Point _start;

        public ToolType Tool { get; set; }

        /// <summary>
        /// Label drawn in the middle of the canal shape.
        /// </summary>
        public string CanalToolText { get; set; }

        public double LineWidth
        {
            get => (double)GetValue(LineWidthProperty);
            set => SetValue(LineWidthProperty, value);
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public DrawingCanvas()
        {
            // A background is needed for the canvas to receive mouse presses.
            Background = Brushes.Transparent;
            // Shapes dragged past an edge are cut off, so nothing paints outside the frame area.
            ClipToBounds = true;
        }

        /// <summary>
        /// Shapes are recognised by the Tag set on press, so a Canal Grid counts whatever its
        /// contents.
        /// </summary>
        public bool CanalExist()
        {
            return Children.OfType<FrameworkElement>().Any(s => Equals(s.Tag, ToolType.Canal));
        }

        /// <summary>
        /// Shapes are only ever added at the end, so the last child is the newest one.
        /// </summary>
        public void Undo()
        {
            if (Children.Count == 0)
                return;
            var shape = Children[Children.Count - 1];
            Children.Remove(shape);
            _redo.Push(shape);
        }

        public void Redo()
        {
            if (_redo.Count > 0)
                Children.Add(_redo.Pop());
        }

        /// <summary>
        /// Returns the frame at its own pixel size with the canvas drawn over it.
        /// </summary>
        public BitmapImage ExportImage(BitmapImage image)
        {
            // The target rectangle is in frame pixels, not in canvas units.
            var rect = new Rect(0, 0, image.PixelWidth, image.PixelHeight);
            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
            {
                dc.DrawImage(image, rect);
                // The whole laid-out canvas is stretched onto the frame, each axis on its own. For
                // example, a 640x360 canvas over a 1280x720 frame doubles every shape position and
                // size.
                dc.DrawRectangle(new VisualBrush(this)
                {
                    Viewbox = new Rect(0, 0, ActualWidth, ActualHeight),
                    ViewboxUnits = BrushMappingMode.Absolute,
                    Stretch = Stretch.Fill
                }, null, rect);
            }

            // At 96 DPI one device-independent unit is one pixel, so the bitmap is exactly
            // PixelWidth by PixelHeight.
            var bitmap = new RenderTargetBitmap(image.PixelWidth, image.PixelHeight, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            var result = new BitmapImage();
            using (var stream = new System.IO.MemoryStream())
            {
                encoder.Save(stream);
                // The decoder must read the PNG from its start.
                stream.Position = 0;
                result.BeginInit();
                // OnLoad decodes during EndInit, so the image stays valid after the stream is
                // disposed.
                result.CacheOption = BitmapCacheOption.OnLoad;
                result.StreamSource = stream;
                result.EndInit();
            }

            // Freezing makes the result read-only and usable from other threads.
            result.Freeze();
            return result;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Only one canal shape may exist.
            if (Tool == ToolType.None || Tool == ToolType.Pointer || (Tool == ToolType.Canal && CanalExist()))
                return;

            _start = e.GetPosition(this);
            var brush = new SolidColorBrush(Color);
            FrameworkElement shape;
            switch (Tool)
            {
                case ToolType.Text:
                    // The font grows with the width: LineWidth 3 gives 16. A text box is placed at
                    // the press and is not dragged.
                    var textBox = new TextBox
                    {
                        Foreground = brush,
                        Background = Brushes.Transparent,
                        BorderThickness = new Thickness(0),
                        FontSize = 10 + 2 * LineWidth,
                        MinWidth = 20
                    };
                    // Focus waits for Loaded because the box cannot take focus before it is in the
                    // visual tree.
                    textBox.Loaded += (s, a) => textBox.Focus();
                    SetLeft(textBox, _start.X);
                    SetTop(textBox, _start.Y);
                    shape = textBox;
                    break;
                case ToolType.Rectangle:
                    shape = new Rectangle { Stroke = brush, StrokeThickness = LineWidth };
                    break;
                case ToolType.Ellipse:
                    shape = new Ellipse { Stroke = brush, StrokeThickness = LineWidth };
                    break;
                case ToolType.Canal:
                    shape = new Grid
                    {
                        Children =
                        {
                            new Ellipse { Stroke = brush, StrokeThickness = LineWidth },
                            new TextBlock
                            {
                                Text = CanalToolText,
                                Foreground = brush,
                                HorizontalAlignment = HorizontalAlignment.Center,
                                VerticalAlignment = VerticalAlignment.Center
                            }
                        }
                    };
                    break;
                default:
                    // Line and Arrow both end up here as a Path; the Tag tells them apart in
                    // Update.
                    shape = new Path { Stroke = brush, StrokeThickness = LineWidth };
                    break;
            }

            shape.Tag = Tool;
            Children.Add(shape);
            // A new shape makes the undone shapes unreachable, as usual for redo.
            _redo.Clear();
            if (Tool == ToolType.Text)
                return;

            _shape = shape;
            // Starts the shape with zero size at the press point.
            Update(_start);
            // Capture keeps move and release events coming when the pointer leaves the canvas.
            CaptureMouse();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_shape != null)
                Update(e.GetPosition(this));
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (_shape == null)
                return;

            var end = e.GetPosition(this);
            // A press without a drag leaves no shape.
            if (end == _start)
                Children.Remove(_shape);
            else
                Update(end);
            _shape = null;
            ReleaseMouseCapture();
        }

        private void Update(Point end)
        {
            // The geometry is rebuilt from the start point on every move, so nothing accumulates.
            if (_shape is Path path)
            {
                var geometry = new GeometryGroup { Children = { new LineGeometry(_start, end) } };
                var back = _start - end;
                // back points from the tip towards the start. A zero-length drag skips the head
                // because Normalize would give NaN.
                if (Equals(path.Tag, ToolType.Arrow) && back.Length > 0)
                {
                    // Two head strokes at 30 degrees either side of the shaft.
                    back.Normalize();
                    // Head strokes are 10 + 3 * LineWidth long, for example 16 at width 2.
                    back *= 10 + 3 * LineWidth;
                    var turn = new Matrix();
                    turn.Rotate(30);
                    geometry.Children.Add(new LineGeometry(end, end + turn.Transform(back)));
                    // Rotations accumulate: after this the matrix turns by -30 degrees.
                    turn.Rotate(-60);
                    geometry.Children.Add(new LineGeometry(end, end + turn.Transform(back)));
                }

                path.Data = geometry;
                return;
            }

            // The shape fills the box between start and end, whatever the drag direction.
            SetLeft(_shape, Math.Min(_start.X, end.X));
            SetTop(_shape, Math.Min(_start.Y, end.Y));
            _shape.Width = Math.Abs(end.X - _start.X);
            _shape.Height = Math.Abs(end.Y - _start.Y);
        }
    }
}
