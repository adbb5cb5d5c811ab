/*
 * Keeps Nationality objects in an untyped CollectionBase list: they are added in order, removed by
 * position with out-of-range indexes silently ignored, and read back by index.
 */
using System.Collections.Generic;
using System.Collections;

namespace SYMETRO.Entities
{
    public class Nationalitys : CollectionBase
    {
        public Nationalitys()
            : base()
        { }

        public void Add(Nationality nation)
        {
            List.Add(nation);
        }

        public void Remove(int index)
        {
            if (index > Count - 1 || index < 0)
            {
            }
            else
            {
                List.RemoveAt(index);
            }
        }

        public Nationality Item(int index)
        {
            return List[index] as Nationality;
        }
    }
}
