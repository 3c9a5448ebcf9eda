/*
 * Names an ObservableCollection built from a copy of the given items, so later changes to the
 * source collection do not reach the group.
 */
using System.Collections.ObjectModel;

namespace DraviTix.Model
{
    public class MyGroup<T> : ObservableCollection<T>
    {
        public string Name { get; private set; }

        public MyGroup(string name, ObservableCollection<T> locations) : base(locations)
        {
            Name = name;
        }
    }
}
