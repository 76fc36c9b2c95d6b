/*
 * Runs a WPF editor for the on-screen-display (OSD) layout. The user drags item labels onto a
 * scaled video-frame canvas, and canvas positions are mapped back to coordinates in the player's
 * resolution. The settings come from injected providers, but nothing is drawn until
 * OsdSettingsControl is first assigned; it builds the labels, wires every mouse and drag handler,
 * sizes the frame and draws the enabled items. Selection state (SelectedOsdItem, the highlighted
 * label and the highlighted text block) and _videoFrameScaleRatio are shared by all handlers.
 * Saving persists the settings and publishes a change event that this same instance also receives,
 * which triggers a redraw.
 */
using CommonServiceLocator;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using RenriNix.Desktop.ModelRepository.Events;
using RenriNix.Desktop.ModelRepository.Settings;
using RenriNix.Desktop.Services;
using RenriNix.Desktop.Services.Interface;
using RenriNix.Desktop.Themes.Controls;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RenriNix.Desktop.ViewModels
{
    [Export]
    public class OsdSettingsViewModel : BindableBase
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ISettingService _settingService;
        /// <summary>
        /// Label in OsdItemContainer currently highlighted; DeSelectElements resets it to the Beige
        /// it was created with.
        /// </summary>
        private UIElement selectedElement = null;
        /// <summary>
        /// Text block on VideoFrame currently highlighted and moved by
        /// DragDropCanvas_PreviewMouseMove; it is replaced by a fresh element whenever
        /// ReDrawOutlinedTextBlock rebuilds the canvas.
        /// </summary>
        private OutlinedTextBlock selectedOutlinedElement = null;

        /// <summary>
        /// Pointer position and element canvas position captured in lblItem_PreviewDragEnter, used
        /// to place the floating drag preview.
        /// </summary>
        private Point _dragInfoElementStartPoint;
        /// <summary>
        /// Pointer position and element canvas position captured on mouse-down over a text block,
        /// so a drag keeps the grab offset instead of snapping the element's corner to the pointer.
        /// </summary>
        private Point _outlinedTextElementStartPoint;
        private double _dragInfoElementOriginalLeft = 0;
        private double _dragInfoElementOriginalTop = 0;
        private double _outlinedTextElementOriginalLeft = 0;
        private double _outlinedTextElementOriginalTop = 0;
        /// <summary>
        /// Canvas pixels per item unit: 1 when the resolution fits 640x480, otherwise below 1 as
        /// set by ResizeControls. Item positions are multiplied by it to draw and divided by it to
        /// store.
        /// </summary>
        private double _videoFrameScaleRatio = 1;

        private OsdItem _selectedOsdItem;

        public OsdItem SelectedOsdItem
        {
            get => _selectedOsdItem;
            set
            {
                SetProperty(ref _selectedOsdItem, value);
                // An empty property name tells WPF bindings that every property changed, so
                // TopPosition, LeftPosition, IsFixed and IsEnabled are read again from the new
                // item (or from their backing fields when it is null).
                OnPropertyChanged("");
            }
        }
        private int _topPosition;

        public int TopPosition
        {
            // With an item selected, the value comes from that item; the backing field only serves
            // when nothing is selected.
            get { return SelectedOsdItem != null ? SelectedOsdItem.TopPosition : _topPosition; }
            set
            {
                // The setter writes to the backing field and the selected item, copies the item
                // into the matching OsdSettings entry, and rebuilds the canvas so the preview
                // moves.
                SetProperty(ref _topPosition, value);
                if (SelectedOsdItem != null)
                    SelectedOsdItem.TopPosition = value;
                UpdateOsdItemSetting();
                ReDrawOutlinedTextBlock();
            }
        }
        private int _leftPosition;
        public int LeftPosition
        {
            get { return SelectedOsdItem != null ? SelectedOsdItem.LeftPosition : _leftPosition; }
            set
            {
                SetProperty(ref _leftPosition, value);
                if (SelectedOsdItem != null)
                    SelectedOsdItem.LeftPosition = value;
                UpdateOsdItemSetting();
                ReDrawOutlinedTextBlock();
            }
        }
        /// <summary>
        /// A System.Drawing family, unlike the System.Windows.Media.FontFamily used to style the
        /// text blocks; only its Name is stored in the settings.
        /// </summary>
        private System.Drawing.FontFamily _selectedFont;
        public System.Drawing.FontFamily SelectedFont
        {
            get
            {
                // The family is created again only when the stored name changes, not on every read.
                if (OsdSettings != null && (_selectedFont == null || _selectedFont.Name != OsdSettings.FontFamily))
                    _selectedFont = new System.Drawing.FontFamily(OsdSettings.FontFamily);
                return _selectedFont;
            }
            set
            {
                SetProperty(ref _selectedFont, value);
                if (OsdSettings != null)
                    OsdSettings.FontFamily = _selectedFont.Name;
                ReDrawOutlinedTextBlock();
            }
        }
        private int _fontSize;
        public int FontSize
        {
            // Font size is global to the OSD, so it reads from the settings rather than from the
            // selected item.
            get { return OsdSettings != null ? OsdSettings.FontSize : _fontSize; }
            set
            {
                SetProperty(ref _fontSize, value);
                if (OsdSettings != null)
                    OsdSettings.FontSize = value;
                ReDrawOutlinedTextBlock();
            }
        }

        private Color _fillColor;
        public Color FillColor
        {
            get
            {
                // Forces the backing field's alpha to 255 on every read, so bindings always see an
                // opaque color whatever alpha was stored.
                _fillColor.A = 255;
                return _fillColor;
            }
            set
            {
                SetProperty(ref _fillColor, value);
                // The settings object is what SetOutlinedTextBlockElement reads, so writing here
                // before the redraw makes the new color show.
                OsdSettings.FillColor = _fillColor;
                ReDrawOutlinedTextBlock();
            }
        }
        private Color _strokeColor;

        public Color StrokeColor
        {
            get
            {
                // Same as FillColor: alpha is forced to 255 on each read.
                _strokeColor.A = 255;
                return _strokeColor;
            }
            set
            {
                SetProperty(ref _strokeColor, value);
                OsdSettings.StrokeColor = _strokeColor;
                ReDrawOutlinedTextBlock();
            }
        }

        private bool _isFixed;
        public bool IsFixed
        {
            get { return SelectedOsdItem != null ? SelectedOsdItem.IsFixed : _isFixed; }
            set
            {
                SetProperty(ref _isFixed, value);
                if (SelectedOsdItem != null)
                    SelectedOsdItem.IsFixed = value;
                UpdateOsdItemSetting();
                ReDrawOutlinedTextBlock();
            }
        }

        private bool _isEnabled;
        public bool IsEnabled
        {
            get { return SelectedOsdItem != null ? SelectedOsdItem.IsEnabled : _isEnabled; }
            set
            {
                SetProperty(ref _isEnabled, value);
                if (SelectedOsdItem != null)
                    SelectedOsdItem.IsEnabled = value;
                UpdateOsdItemSetting();
                ReDrawOutlinedTextBlock();
            }
        }

        public ICommand SetFillColorCommand { get; set; }
        public ICommand SetStrokeColorCommand { get; set; }

        private OsdSettings _osdSettings;

        public OsdSettings OsdSettings
        {
            get => _osdSettings;
            set
            {
                SetProperty(ref _osdSettings, value);

                // When the settings object is swapped, for example by OnOsdSettingChanged, the
                // floating drag preview is restyled with the new font and colors. In the
                // constructor's first assignment DragInfoElement is still null, so this is skipped
                // there.
                if (value != null && DragInfoElement != null)
                    SetOutlinedTextBlockElement(DragInfoElement);
            }
        }

        public SettingProvider<OsdSettings> OsdSettingProvider { get; set; }


        private VideoPlayerSettings _videoPlayerSettings;

        public VideoPlayerSettings VideoPlayerSettings
        {
            get => _videoPlayerSettings;
            set => SetProperty(ref _videoPlayerSettings, value);
        }
        private void DragDropCanvas_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Moves the selected text block while the left button is held, unless the event comes
            // from a Button. Example: pressed at (50,40) on an element at left 30, top 20 keeps an
            // offset of (20,20); moving to (150,90) puts it at (130,70). At ratio 0.5 that is
            // stored as item position (260,140).
            if (!(e.Source is Button))
            {
                if (selectedOutlinedElement != null && e.LeftButton == MouseButtonState.Pressed)
                {
                    Point currentPoint = e.GetPosition(this._osdSettingsControl.VideoFrame);

                    Canvas.SetTop(selectedOutlinedElement, currentPoint.Y - (_outlinedTextElementStartPoint.Y - _outlinedTextElementOriginalTop));
                    Canvas.SetLeft(selectedOutlinedElement, currentPoint.X - (_outlinedTextElementStartPoint.X - _outlinedTextElementOriginalLeft));

                    // Dividing by the scale ratio turns canvas pixels into coordinates at the
                    // video resolution; Convert.ToInt32 rounds to the nearest integer, with halves
                    // going to the even one.
                    SelectedOsdItem.LeftPosition = Convert.ToInt32(Canvas.GetLeft(selectedOutlinedElement) / _videoFrameScaleRatio);
                    SelectedOsdItem.TopPosition = Convert.ToInt32(Canvas.GetTop(selectedOutlinedElement) / _videoFrameScaleRatio);
                    UpdateOsdItemSetting();
                    OnPropertyChanged("");
                }
            }
        }
        private void ShowOsdItemsOnVideoFrame()
        {
            // Adds only the enabled items, at their stored positions scaled to the canvas; it is
            // called once, from the first OsdSettingsControl assignment.
            if (_osdSettingsControl != null && OsdSettings != null)
            {
                foreach (var item in OsdSettings.OsdItems.Where(s => s.IsEnabled == true))
                {
                    var element = new OutlinedTextBlock { Text = item.PreviewText, Tag = item };
                    SetOutlinedTextBlockElement(element);
                    _osdSettingsControl.VideoFrame.Children.Add(element);

                    Canvas.SetTop(element, item.TopPosition * _videoFrameScaleRatio);
                    Canvas.SetLeft(element, item.LeftPosition * _videoFrameScaleRatio);
                }
            }
        }
        /// <summary>
        /// Throws away every canvas child and rebuilds from OsdSettings.OsdItems, so styling,
        /// position and enabled changes all show. Elements for disabled items are created and
        /// positioned but never added.
        /// </summary>
        private void ReDrawOutlinedTextBlock()
        {
            if (_osdSettingsControl != null)
            {
                _osdSettingsControl.VideoFrame.Children.Clear();
                foreach (var item in OsdSettings.OsdItems)
                {
                    var element = new OutlinedTextBlock { Text = item.PreviewText, Tag = item, Visibility = Visibility.Visible };
                    if (item.IsEnabled)
                    {
                        SetOutlinedTextBlockElement(element);
                        _osdSettingsControl.VideoFrame.Children.Add(element);
                        // The old selected text block was removed by Clear, so the highlight has
                        // to be found again on the new elements; SelectElements does nothing while
                        // SelectedOsdItem is null.
                        SelectElements(SelectedOsdItem);
                    }
                    Canvas.SetLeft(element, item.LeftPosition * _videoFrameScaleRatio);
                    Canvas.SetTop(element, item.TopPosition * _videoFrameScaleRatio);
                }
                _osdSettingsControl.VideoFrame.UpdateLayout();
                _osdSettingsControl.VideoFrame.InvalidateVisual();
            }
        }
        /// <summary>
        /// Copies the selected item's fields into the OsdSettings entry with the same Key, so the
        /// list that gets saved matches the edit whether or not SelectedOsdItem is that same
        /// object. With nothing selected, it does nothing.
        /// </summary>
        private void UpdateOsdItemSetting()
        {
            if (SelectedOsdItem != null)
            {
                var osdItem = OsdSettings.OsdItems.FirstOrDefault(s => s.Key == SelectedOsdItem.Key);
                osdItem.IsEnabled = SelectedOsdItem.IsEnabled;
                osdItem.IsFixed = SelectedOsdItem.IsFixed;
                osdItem.LeftPosition = SelectedOsdItem.LeftPosition;
                osdItem.PreviewText = SelectedOsdItem.PreviewText;
                osdItem.TopPosition = SelectedOsdItem.TopPosition;
            }
        }
        /// <summary>
        /// Clicking a text block clears the old selection, highlights the new one with its label,
        /// and records the pointer and element position that the move handler needs. Clicking empty
        /// frame area only clears the selection.
        /// </summary>
        private void VideoFrame_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.Source is OutlinedTextBlock)
            {
                DeSelectElements();
                selectedOutlinedElement = e.Source as OutlinedTextBlock;
                SelectElements((e.Source as OutlinedTextBlock).Tag as OsdItem);
                _outlinedTextElementStartPoint = e.GetPosition(this._osdSettingsControl.VideoFrame);
                _outlinedTextElementOriginalLeft = Canvas.GetLeft(selectedOutlinedElement);
                _outlinedTextElementOriginalTop = Canvas.GetTop(selectedOutlinedElement);
                // Marks the event handled so later handlers in the route don't act on this click.
                e.Handled = true;
            }
            else
                DeSelectElements();
        }
        /// <summary>
        /// Takes an item dragged from a label: the drag data under "Object" is set in
        /// lblItem_PreviewMouseMove. If the canvas already shows that Key, the element is reused
        /// and moved; otherwise a new one is styled and added.
        /// </summary>
        private void VideoFrame_PreviewDrop(object sender, DragEventArgs e)
        {
            if (!e.Handled)
            {
                Panel panel = (Panel)sender;
                OsdItem droppedItem = (OsdItem)e.Data.GetData("Object");
                if (panel != null && droppedItem != null)
                {
                    var item = OsdSettings.OsdItems.FirstOrDefault(s => s.Key == droppedItem.Key);
                    if (item != null)
                        item = droppedItem;

                    OutlinedTextBlock element = null;
                    foreach (OutlinedTextBlock child in _osdSettingsControl.VideoFrame.Children)
                    {
                        if ((child.Tag as OsdItem).Key == droppedItem.Key)
                            element = child;
                    }
                    if (element == null)
                    {
                        element = new OutlinedTextBlock { Text = droppedItem.PreviewText, Tag = droppedItem };
                        SetOutlinedTextBlockElement(element);
                        _osdSettingsControl.VideoFrame.Children.Add(element);
                    }
                    selectedOutlinedElement = element;
                    selectedOutlinedElement.Background = Brushes.Violet;
                    // The drop point is in canvas pixels; the lines below divide it by the scale
                    // ratio before storing it. Example: dropped at (100,60) with ratio 0.5 gives
                    // item position (200,120).
                    Canvas.SetTop(element, e.GetPosition(this._osdSettingsControl.VideoFrame).Y);
                    Canvas.SetLeft(element, e.GetPosition(this._osdSettingsControl.VideoFrame).X);
                    element.InvalidateVisual();
                    SelectedOsdItem = droppedItem;
                    // Dropping always enables the item, so a label for a disabled item becomes
                    // visible on the frame.
                    SelectedOsdItem.IsEnabled = true;
                    SelectedOsdItem.LeftPosition = Convert.ToInt32(Canvas.GetLeft(selectedOutlinedElement) / _videoFrameScaleRatio);
                    SelectedOsdItem.TopPosition = Convert.ToInt32(Canvas.GetTop(selectedOutlinedElement) / _videoFrameScaleRatio);
                    UpdateOsdItemSetting();
                    OnPropertyChanged("");
                }
            }
        }
        /// <summary>
        /// A click anywhere in the label container clears the selection before any label handler
        /// runs.
        /// </summary>
        private void OsdItemContainer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DeSelectElements();
        }
        /// <summary>
        /// Highlights in Violet the first label and the first canvas text block whose OsdItem Key
        /// matches, then makes the item current. Null input or no control yet does nothing.
        /// </summary>
        private void SelectElements(OsdItem osdItem)
        {
            if (_osdSettingsControl != null && osdItem != null)
            {
                foreach (var element in _osdSettingsControl.OsdItemContainer.Children)
                {
                    if (element is Label && (element as Label).Tag as OsdItem != null && ((element as Label).Tag as OsdItem).Key == osdItem.Key)
                    {
                        selectedElement = element as Label;
                        (selectedElement as Label).Background = Brushes.Violet;
                        break;
                    }
                }
                foreach (var child in this._osdSettingsControl.VideoFrame.Children)
                {
                    if (child is OutlinedTextBlock && (child as OutlinedTextBlock).Tag as OsdItem != null && ((child as OutlinedTextBlock).Tag as OsdItem).Key == osdItem.Key)
                    {
                        selectedOutlinedElement = child as OutlinedTextBlock;
                        selectedOutlinedElement.Background = Brushes.Violet;
                        break;
                    }
                }
                SelectedOsdItem = osdItem;
            }
        }
        /// <summary>
        /// Restores the label's Beige background, clears the text block's background, and sets
        /// SelectedOsdItem to null, which refreshes every bound property.
        /// </summary>
        private void DeSelectElements()
        {
            if (selectedElement != null)
            {
                (selectedElement as Label).Background = Brushes.Beige;
                selectedElement = null;
            }
            if (selectedOutlinedElement != null)
            {
                selectedOutlinedElement.Background = null;
                selectedOutlinedElement = null;
            }
            SelectedOsdItem = null;
        }
        /// <summary>
        /// Floating text that follows the pointer on DragDropCanvas during a label drag; it is
        /// created in the constructor and added to the canvas on the first control assignment.
        /// </summary>
        public OutlinedTextBlock DragInfoElement { get; set; }

        private Views.OsdSettings _osdSettingsControl;
        public Views.OsdSettings OsdSettingsControl
        {
            get => _osdSettingsControl;
            set
            {
                // The full setup runs only on the first assignment; later assignments just store
                // the new control, and the labels and handlers stay on the first one. OsdSettings
                // must already be set, because its items are read here.
                if (_osdSettingsControl == null)
                {
                    SetProperty(ref _osdSettingsControl, value);
                    _osdSettingsControl.PreviewDrop += _osdSettingsControl_PreviewDrop;
                    // One Label per item, sorted by DisplayName, with the item in Tag; selection
                    // and drop code match labels to items through Tag Key.
                    foreach (var item in OsdSettings.OsdItems.OrderBy(s => s.DisplayName))
                    {
                        var element = new Label
                        {
                            Name = item.Key,
                            Content = item.DisplayName,
                            AllowDrop = true,
                            Background = Brushes.Beige,
                            Tag = item
                        };
                        element.PreviewMouseLeftButtonDown += lblItem_PreviewMouseLeftButtonDown;
                        element.PreviewMouseMove += lblItem_PreviewMouseMove;
                        element.PreviewGiveFeedback += lblItem_PreviewGiveFeedback;
                        element.PreviewDragEnter += lblItem_PreviewDragEnter;
                        element.Margin = new Thickness(2);
                        _osdSettingsControl.OsdItemContainer.Children.Add(element);
                        element.InvalidateVisual();
                    }
                    _osdSettingsControl.OsdItemContainer.PreviewMouseLeftButtonDown += OsdItemContainer_PreviewMouseLeftButtonDown;
                    _osdSettingsControl.OsdItemContainer.PreviewDragOver += OsdItemContainer_PreviewDragOver;

                    // The container and the frame share one drag-over handler, so both accept the
                    // "Object" data as a copy.
                    _osdSettingsControl.VideoFrame.PreviewDragOver += OsdItemContainer_PreviewDragOver;
                    _osdSettingsControl.VideoFrame.PreviewDrop += VideoFrame_PreviewDrop;
                    _osdSettingsControl.VideoFrame.PreviewMouseLeftButtonDown += VideoFrame_PreviewMouseLeftButtonDown;



                    _osdSettingsControl.DragDropCanvas.PreviewDragOver += DragDropCanvas_PreviewDragOver;
                    _osdSettingsControl.DragDropCanvas.PreviewMouseMove += DragDropCanvas_PreviewMouseMove;
                    _osdSettingsControl.DragDropCanvas.Children.Add(DragInfoElement);

                    // ResizeControls runs before styling because SetOutlinedTextBlockElement
                    // scales the font by _videoFrameScaleRatio.
                    ResizeControls();
                    SetOutlinedTextBlockElement(DragInfoElement);
                    // When the player settings change, the new resolution is fetched, the frame is
                    // resized, and the drag preview is restyled at the new scale.
                    _eventAggregator.GetEvent<VideoPlayerSettingsChangedEvent>().Subscribe((e) =>
                    {
                        VideoPlayerSettings = ServiceLocator.Current.GetInstance<SettingProvider<VideoPlayerSettings>>().Settings;
                        ResizeControls();
                        SetOutlinedTextBlockElement(DragInfoElement);
                    });
                    ShowOsdItemsOnVideoFrame();
                }
                else
                    SetProperty(ref _osdSettingsControl, value);
            }
        }
        public ICommand SaveCommand { get; set; }
        [ImportingConstructor]
        public OsdSettingsViewModel(IEventAggregator eventAggregator
                                    , ISettingService settingService
                                    , SettingProvider<OsdSettings> osdSettings
                                    , SettingProvider<VideoPlayerSettings> videoPlayerSettings)
        {
            _eventAggregator = eventAggregator;
            _settingService = settingService;
            OsdSettingProvider = osdSettings;
            // Assigning OsdSettings before the colors matters: the StrokeColor and FillColor
            // setters write into it. Their redraws do nothing here, because no control is set yet.
            OsdSettings = osdSettings.Settings;
            VideoPlayerSettings = videoPlayerSettings.Settings;
            StrokeColor = OsdSettings.StrokeColor;
            FillColor = OsdSettings.FillColor;

            SetFillColorCommand = new DelegateCommand(OnSetFillColor);
            SetStrokeColorCommand = new DelegateCommand(OnSetStrokeColor);
            DragInfoElement = new OutlinedTextBlock
            {
                Text = "  ",
            };
            // A very high Z index keeps the drag preview above other children of DragDropCanvas.
            Canvas.SetZIndex(DragInfoElement, 9999);
            SaveCommand = new DelegateCommand(OnSave);
            // This instance also receives the event it publishes in OnSave.
            eventAggregator.GetEvent<OsdSettingsChangedEvent>().Subscribe(OnOsdSettingChanged);
        }

        /// <summary>
        /// Swaps in the new settings, refreshes every binding, and rebuilds the canvas.
        /// </summary>
        private void OnOsdSettingChanged(OsdSettings osdSettings)
        {
            OsdSettings = osdSettings;
            OnPropertyChanged("");
            ReDrawOutlinedTextBlock();
        }
        /// <summary>
        /// Saves the current settings, refreshes the injected provider and the one resolved from
        /// the service locator, and publishes the refreshed settings so every subscriber, this one
        /// included, redraws. Any exception is shown in an error message box with its message.
        /// </summary>
        private void OnSave()
        {
            try
            {
                _settingService.SaveSetting(OsdSettings);
                OsdSettingProvider.Refresh();
                var osd = ServiceLocator.Current.GetInstance<SettingProvider<OsdSettings>>();
                osd.Refresh();
                _eventAggregator.GetEvent<OsdSettingsChangedEvent>().Publish(osd.Settings);
            }
            catch (Exception e)
            {
                MessageBox.Show("Ayarlar kaydedilemedi: " + e.Message, "Hata", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Applies the shared OSD style. The font size is scaled like positions are, so the preview
        /// keeps its proportion: size 20 at ratio 0.5 draws at 10. The colors come from
        /// OsdSettings, not from the FillColor and StrokeColor properties.
        /// </summary>
        private void SetOutlinedTextBlockElement(OutlinedTextBlock element)
        {
            element.FontWeight = FontWeights.Bold;
            element.FontSize = OsdSettings.FontSize * _videoFrameScaleRatio;
            element.FontFamily = new FontFamily(OsdSettings.FontFamily);
            element.Stroke = new SolidColorBrush(OsdSettings.StrokeColor);
            element.Fill = new SolidColorBrush(OsdSettings.FillColor);
            element.StrokeThickness = 0.2;
        }
        /// <summary>
        /// Fits the frame into 640x480 and sets the scale ratio. The resolution is read as
        /// "width|height" (for example "1280|720"); with none set, 640x480 at ratio 1 is used.
        /// </summary>
        private void ResizeControls()
        {
            double originalFrameWidth = 640;
            double originalFrameHeight = 480;

            double frameWidth = originalFrameWidth;
            double frameHeight = originalFrameHeight;

            if (!string.IsNullOrEmpty(VideoPlayerSettings.Resulotion))
            {
                var resolution = VideoPlayerSettings.Resulotion.Split('|').Select(s => Convert.ToDouble(s)).ToArray();
                frameWidth = resolution[0];
                frameHeight = resolution[1];
            }

            if (_osdSettingsControl != null)
            {
                // Scaling happens only when a dimension exceeds 640x480. For 1280|720, the width
                // gap is 640 and the height gap is 240, so the width decides: ratio 640/1280 = 0.5
                // and a 640x360 frame. For 800|1200, the height gap 720 wins: ratio 480/1200 = 0.4
                // and a 320x480 frame.
                if (originalFrameWidth < frameWidth || originalFrameHeight < frameHeight)
                {
                    double widthDiff = 0;
                    double heightDiff = 0;
                    if (frameWidth > _osdSettingsControl.VideoFrame.Width)
                        widthDiff = frameWidth - originalFrameWidth;
                    if (frameHeight > _osdSettingsControl.VideoFrame.Height)
                        heightDiff = frameHeight - originalFrameHeight;
                    var largestDiff = Math.Max(widthDiff, heightDiff);
                    // When both gaps are zero, the width branch is taken, because 0 equals
                    // widthDiff.
                    if (largestDiff == widthDiff)
                        _videoFrameScaleRatio = originalFrameWidth / frameWidth;
                    else
                        _videoFrameScaleRatio = originalFrameHeight / frameHeight;
                    _osdSettingsControl.VideoFrame.Width = frameWidth * _videoFrameScaleRatio;
                    _osdSettingsControl.VideoFrame.Height = frameHeight * _videoFrameScaleRatio;
                }
                else
                {
                    // Smaller resolutions are shown at their real size with no scaling.
                    _osdSettingsControl.VideoFrame.Width = frameWidth;
                    _osdSettingsControl.VideoFrame.Height = frameHeight;
                    _videoFrameScaleRatio = 1;
                }
                _osdSettingsControl.VideoFrame.UpdateLayout();
                _osdSettingsControl.VideoFrame.InvalidateVisual();
            }
        }
        private void OnSetStrokeColor()
        {
        }
        private void OnSetFillColor()
        {
        }

        private void _osdSettingsControl_PreviewDrop(object sender, DragEventArgs e)
        {
            DragInfoElement.Text = " ";
        }

        private void lblItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DeSelectElements();
            if (e.Source is Label)
            {
                var osdItem = (e.Source as Label).Tag as OsdItem;
                osdItem = OsdSettings.OsdItems.FirstOrDefault(s => s.Key == osdItem.Key);
                SelectElements(osdItem);
                e.Handled = true;
            }
        }
        /// <summary>
        /// Keeps the drag preview 3 pixels below and right of the pointer. lblItem_PreviewDragEnter
        /// stores the start point equal to the element position, so the bracketed offset is zero: a
        /// pointer at (200,100) puts the text at (203,103).
        /// </summary>
        private void DragDropCanvas_PreviewDragOver(object sender, DragEventArgs e)
        {
            Point currentPoint = e.GetPosition(this._osdSettingsControl.DragDropCanvas);

            Canvas.SetTop(DragInfoElement, currentPoint.Y - (_dragInfoElementStartPoint.Y - _dragInfoElementOriginalTop) + 3);
            Canvas.SetLeft(DragInfoElement, currentPoint.X - (_dragInfoElementStartPoint.X - _dragInfoElementOriginalLeft) + 3);
        }
        /// <summary>
        /// Labels have AllowDrop set, so this runs when a drag passes over any label, including the
        /// one it started from; it resets the preview's anchor to the pointer.
        /// </summary>
        private void lblItem_PreviewDragEnter(object sender, DragEventArgs e)
        {
            Point currentPoint = e.GetPosition(this._osdSettingsControl.DragDropCanvas);
            Canvas.SetTop(DragInfoElement, currentPoint.Y);
            Canvas.SetLeft(DragInfoElement, currentPoint.X);
            _dragInfoElementStartPoint = currentPoint;
            _dragInfoElementOriginalLeft = Canvas.GetLeft(DragInfoElement);
            _dragInfoElementOriginalTop = Canvas.GetTop(DragInfoElement);
        }
        /// <summary>
        /// Allows a copy only when the drag carries the "Object" format; any other data leaves the
        /// effects unchanged.
        /// </summary>
        private void OsdItemContainer_PreviewDragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("Object"))
            {
                e.Effects = DragDropEffects.Copy;
            }
        }
        /// <summary>
        /// Shows a move cursor while a copy is allowed and a "no" cursor otherwise; marking the
        /// event handled stops WPF from replacing the cursor with its default.
        /// </summary>
        private void lblItem_PreviewGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            if ((e.Effects & DragDropEffects.Copy) == DragDropEffects.Copy)
            {
                Mouse.SetCursor(Cursors.SizeAll);
            }
            else
            {
                Mouse.SetCursor(Cursors.No);
            }
            e.Handled = true;
        }
        /// <summary>
        /// Holding the left button over a label starts the drag. The item is looked up again by Key
        /// so the list entry itself, not the Tag instance, travels in the drag data. DoDragDrop
        /// does not return until the drag ends.
        /// </summary>
        private void lblItem_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var element = sender as Label;

                var osdItem = element.Tag as OsdItem;
                osdItem = OsdSettings.OsdItems.FirstOrDefault(s => s.Key == osdItem.Key);
                DataObject dragData = new DataObject();
                // The preview text also goes in as plain string data, while "Object" carries the
                // item that VideoFrame_PreviewDrop reads.
                dragData.SetData(DataFormats.StringFormat, osdItem.PreviewText);
                dragData.SetData("Object", osdItem);
                DragInfoElement.Text = osdItem.PreviewText;
                DragDrop.DoDragDrop(sender as UIElement, dragData, DragDropEffects.Copy);
            }

        }
    }
}
