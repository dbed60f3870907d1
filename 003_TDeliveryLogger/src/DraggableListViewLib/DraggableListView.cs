using System.Windows.Controls;

namespace DraggableListViewLib
{
    /// <summary>
    /// The order list that TLogger.xaml places. A press on the list outside its rows is left
    /// unhandled, so it reaches the window, whose OnMouseLeftButtonDown drags it.
    /// </summary>
    public class DraggableListView : ListView
    {
    }
}
