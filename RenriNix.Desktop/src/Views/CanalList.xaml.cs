/*
 * Code-behind for the canal grid, composed through MEF with the list view model as its data
 * context. It numbers rows from one and toggles a row's IsSelected flag with a single click on its
 * check box cell. It refuses focus moves onto items whose Id is 0, by mouse or by Down arrow.
 * While the view model's IsRecord is true every key is swallowed; otherwise only Up, Down and
 * Delete reach the grid. Each selection change puts keyboard focus back on the grid.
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
    /// CanalList.xaml 的交互逻辑
    /// </summary>
    [Export]
    public partial class CanalList : UserControl
    {
        [ImportingConstructor]
        public CanalList()
        {
            InitializeComponent();
        }

        [Import]
        CanalListViewModel ViewModel { set { DataContext = value; } }

        private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            e.Row.Header = (e.Row.GetIndex() + 1).ToString();
        }

        /// <summary>
        /// 控制复选框的单击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridCell_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is DataGridCell cell && cell.Column is DataGridCheckBoxColumn)
            {
                var model = cell.DataContext as Canal;
                // The model flag is flipped directly and the cell is taken out of edit mode, so
                // one click changes the value without the cell staying in edit.
                model.IsSelected = !model.IsSelected;
                cell.IsEditing = false;
            }
        }

        private void dgCanal_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The cast relies on DataContext being the imported CanalListViewModel; when IsRecord
            // is true no key at all, arrows included, reaches the grid.
            if ((DataContext as CanalListViewModel).IsRecord)
            {
                //表格锁定
                e.Handled = true;
            }
            else
            {
                //处理键盘的上下键
                if (e.Key == Key.Down)
                {
                    int nextIndex = dgCanal.SelectedIndex + 1;
                    //判断表格行是否有焦点，如果有继续向下处理
                    DataGridRow dataGridRow = FindContainingRow(e.OriginalSource as DependencyObject);
                    // If the key came from outside any row, or the selection is already on the
                    // last item, Down is left to the grid.
                    if (dataGridRow != null && dgCanal.Items.Count > nextIndex)
                    {
                        //获取表格焦点变更行
                        Canal canal = dgCanal.Items[nextIndex] as Canal;

                        //判断表格焦点变更行是否为新建行
                        if (canal.Id == 0)
                        {
                            //如果为新建行取消事件
                            e.Handled = true;
                        }
                    }
                }
                // Evaluated after the Down check, so every other key is swallowed even when Down
                // was allowed.
                if (e.Key != Key.Up && e.Key != Key.Down && e.Key != Key.Delete)
                {
                    e.Handled = true;
                }
            }
        }

        private void dgCanal_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //判断表格行是否有焦点，如果有继续向下处理
            DataGridRow dataGridRow = FindContainingRow(e.OriginalSource as DependencyObject);
            if (dataGridRow != null)
            {
                //表格焦点变更前行
                Canal canal = dataGridRow.DataContext as Canal;

                // A click on a row whose Canal has Id 0 is consumed before the grid can select it;
                // clicks on headers or empty space give no row and pass.
                if (canal.Id == 0)
                {
                    e.Handled = true;
                }
            }
        }

        private DataGridRow FindContainingRow(DependencyObject dep)
        {
            // Climbs parents until a row, a column header or the root; only a row is returned.
            for (; dep != null && !(dep is DataGridRow) && !(dep is System.Windows.Controls.Primitives.DataGridColumnHeader); dep = VisualTreeHelper.GetParent(dep)) ;
            return dep as DataGridRow;
        }

        private void dgCanal_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Keyboard.Focus(dgCanal);
        }
    }
}
