/*
 * Collection of ArchiveSource items bound to a fixed owner context, which hands the whole
 * collection to a visitor in a single call.
 */
using System.Collections.ObjectModel;

internal sealed class OwnedAttributeCollection : Collection<ArchiveSource>, IItemCollection2
{
    readonly ServiceContext2 owner;

    public OwnedAttributeCollection(ServiceContext2 owner)
    {
        this.owner = owner;
    }

    public ServiceContext2 Owner() => owner;

    public void Accept(IEntryVisitor visitor)
    {
        visitor.Visit(this);
    }
}
