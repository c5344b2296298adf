// Stands in for the CAD host's element filters. Filters compare by value: the same kind with the
// same contents. Plain, written from the add-in's calls.
using System.Collections.Generic;

using Melnovo.Pdms.Database;

namespace Melnovo.PDMS.Database.Filters
{
    public abstract class BaseFilter
    {
        /// <summary>
        /// Whether the element passes the filter.
        /// </summary>
        public abstract bool Valid(DbElement element);
    }

    /// <summary>
    /// Passes elements of any of its types.
    /// </summary>
    public class TypeFilter : BaseFilter
    {
        private readonly List<DbElementType> mTypes = new List<DbElementType>();

        public TypeFilter(DbElementType type)
        {
            mTypes.Add(type);
        }

        public void Add(DbElementType type)
        {
            mTypes.Add(type);
        }

        public override bool Valid(DbElement element)
        {
            return mTypes.Contains(element.ElementType);
        }

        public override bool Equals(object obj)
        {
            TypeFilter other = obj as TypeFilter;
            return other != null && other.mTypes.Count == mTypes.Count && other.mTypes.TrueForAll(mTypes.Contains);
        }

        public override int GetHashCode()
        {
            return mTypes.Count;
        }
    }

    /// <summary>
    /// Passes elements that pass all of its filters.
    /// </summary>
    public class AndFilter : BaseFilter
    {
        private readonly List<BaseFilter> mFilters = new List<BaseFilter>();

        public AndFilter()
        {
        }

        public AndFilter(BaseFilter first, BaseFilter second)
        {
            mFilters.Add(first);
            mFilters.Add(second);
        }

        public override bool Valid(DbElement element)
        {
            return mFilters.TrueForAll(delegate(BaseFilter filter) { return filter.Valid(element); });
        }

        public override bool Equals(object obj)
        {
            AndFilter other = obj as AndFilter;
            if (other == null || other.mFilters.Count != mFilters.Count)
            {
                return false;
            }
            for (int i = 0; i < mFilters.Count; i++)
            {
                if (!mFilters[i].Equals(other.mFilters[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            return mFilters.Count;
        }
    }

    /// <summary>
    /// Passes elements whose bool attribute is false.
    /// </summary>
    public class AttributeFalseFilter : BaseFilter
    {
        private readonly DbAttribute mAttribute;

        public AttributeFalseFilter(DbAttribute attribute)
        {
            mAttribute = attribute;
        }

        public override bool Valid(DbElement element)
        {
            return !element.GetBool(mAttribute);
        }

        public override bool Equals(object obj)
        {
            AttributeFalseFilter other = obj as AttributeFalseFilter;
            return other != null && other.mAttribute == mAttribute;
        }

        public override int GetHashCode()
        {
            return mAttribute.Name.GetHashCode();
        }
    }

    /// <summary>
    /// Passes elements that the data marks invisible.
    /// </summary>
    public class InvisibleFilter : BaseFilter
    {
        public override bool Valid(DbElement element)
        {
            return element.Invisible;
        }

        public override bool Equals(object obj)
        {
            return obj is InvisibleFilter;
        }

        public override int GetHashCode()
        {
            return 1;
        }
    }
}
