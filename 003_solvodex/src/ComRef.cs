/*
 * Wraps a lazily fetched reference: Ref calls the supplied delegate only while nothing is cached,
 * and IsValid reports whether that result is non-null.
 */
using solvodex;

public class ComRef<T>
{
    public ComRef(GetRefDelegate getRef)
    {
        GetRef = getRef;
    }

    public bool IsValid()
    {
        return this.Ref != null;
    }

    public delegate T GetRefDelegate();

    public T Ref
    {
        get
        {
            if (_ref != null)
                return _ref;

            if (GetRef != null)
                _ref = GetRef();

            return _ref;
        }
    }

    GetRefDelegate GetRef;
    T _ref;
}
