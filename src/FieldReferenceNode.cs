/*
 * Refers to a field on a target object, optionally linked to another IndexedAccessorBase node;
 * field, target and link are set only by the constructors, Apply and Copy.
 */
using System;
using System.Reflection;

sealed class FieldReferenceNode : IndexedAccessorBase
{
    object target;
    FieldInfo field;
    IndexedAccessorBase next;

    public FieldReferenceNode(FieldInfo field, object target) : this()
    {
        SetField(field);
        SetTarget(target);
    }

    public FieldReferenceNode(FieldInfo field, object target, IndexedAccessorBase source) : this(field, target)
    {
        SetNext(source);
    }

    /// <summary>
    /// Passes 18, the same number Apply requires from GetKind of the node it merges from.
    /// </summary>
    FieldReferenceNode() : base(18)
    {
    }

    public object GetTarget() { return target; }

    void SetTarget(object value) { target = value; }

    public FieldInfo GetField() { return field; }

    void SetField(FieldInfo value) { field = value; }

    public IndexedAccessorBase GetNext() { return next; }

    void SetNext(IndexedAccessorBase value) { next = value; }

    /// <summary>
    /// Takes the tag, target and field from another node of kind 18 but keeps this node's own next
    /// link; any other kind throws ArgumentOutOfRangeException.
    /// </summary>
    public override TypedValueBase2 Apply(TypedValueBase2 other)
    {
        this.SetTag(other.GetTag());

        if (other.GetKind() == 18)
        {
            var source = (FieldReferenceNode)other;
            SetTarget(source.GetTarget());
            SetField(source.GetField());
        }
        else
        {
            throw new System.ArgumentOutOfRangeException();
        }

        return this;
    }

    /// <summary>
    /// Unlike Apply, the copy also carries the next link; the linked node itself is shared, not
    /// copied.
    /// </summary>
    public override TypedValueBase2 Copy()
    {
        var clone = new FieldReferenceNode();
        clone.SetTarget(GetTarget());
        clone.SetField(GetField());
        clone.SetNext(GetNext());
        clone.SetTag(GetTag());

        return clone;
    }
}
