/*
 * Code-behind for a data grid of canal detail rows, composed through MEF with the shared list view
 * model as its data context. Rows get one-based number headers. Mouse clicks or Down-arrow moves
 * that would land on an item whose Id is 0 are swallowed, and every key except Up, Down and Delete
 * is blocked. Both handlers find the row by walking the visual tree from the event source, and
 * each selection change returns keyboard focus to the grid.
 */
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.ViewModels;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RenriNix.Desktop.Views
{
    /// <summary>
    /// CanalDetailList.xaml 的交互逻辑
    /// </summary>
    [Export]
    public partial class CanalDetailList : UserControl
    {
        [ImportingConstructor]
        public CanalDetailList()
        {
            InitializeComponent();
        }

        private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // GetIndex is zero-based, so the first row shows header "1".
            e.Row.Header = (e.Row.GetIndex() + 1).ToString();
        }

        [Import]
        public CanalListViewModel ViewModel { set { DataContext = value; } }

        private void CanalDetailGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //判断表格行是否有焦点，如果有继续向下处理
            DataGridRow dataGridRow = FindContainingRow(e.OriginalSource as DependencyObject);
            if (dataGridRow != null)
            {
                //表格焦点变更前行
                CanalDetail canalDetail = dataGridRow.DataContext as CanalDetail;

                // Marking the tunnelling event handled keeps the click from reaching a row whose
                // item has Id 0.
                if (canalDetail.Id == 0)
                {
                    e.Handled = true;
                }
            }
        }

        private void CanalDetailGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //处理键盘的上下键
            if (e.Key == Key.Down)
            {
                // With SelectedIndex 2 and four items, nextIndex is 3, and the move is cancelled
                // only if item 3 has Id 0; on the last row the Count check skips the lookup.
                int nextIndex = CanalDetailGrid.SelectedIndex + 1;
                //判断表格行是否有焦点，如果有继续向下处理
                DataGridRow dataGridRow = FindContainingRow(e.OriginalSource as DependencyObject);
                if (dataGridRow != null && CanalDetailGrid.Items.Count > nextIndex)
                {
                    //获取表格焦点变更行
                    CanalDetail canalDetail = CanalDetailGrid.Items[nextIndex] as CanalDetail;

                    //判断表格焦点变更行是否为新建行
                    if (canalDetail.Id == 0)
                    {
                        //如果为新建行取消事件
                        e.Handled = true;
                    }
                }
            }
            // This check runs for Down as well, so every other key, Enter and Tab included, is
            // swallowed before the grid sees it.
            if (e.Key != Key.Up && e.Key != Key.Down && e.Key != Key.Delete)
            {
                e.Handled = true;
            }
        }

        private DataGridRow FindContainingRow(DependencyObject dep)
        {
            // The walk stops at a row, at a column header or at the tree root; the last two yield
            // null, so header clicks are never blocked.
            for (; dep != null && !(dep is DataGridRow) && !(dep is System.Windows.Controls.Primitives.DataGridColumnHeader); dep = VisualTreeHelper.GetParent(dep)) ;
            return dep as DataGridRow;
        }

        private void CanalDetailGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Keyboard.Focus(CanalDetailGrid);
        }
    }
}
