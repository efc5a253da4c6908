/*
 * Holds three console settings (an interactive flag, an input reader and an output writer) behind
 * get/set methods, and gives the class value semantics over them. Equality, hashing and ToString
 * all read the same three fields, and Clone copies them into a new instance, so adding a field
 * means updating each of these together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Runtime.CompilerServices;

internal sealed class ConsoleContext :
    IEquatable<ConsoleContext>
{
    #region Data

    bool _isInteractive;

    public bool IsInteractive( )
    {
        return _isInteractive;
    }

    public void SetInteractive( bool value )
    {
        _isInteractive = value;
    }

    private TextReader _input;

    public TextReader GetInput( )
    {
        return _input;
    }

    public void SetInput( TextReader value )
    {
        _input = value;
    }

    private TextWriter _output;

    public TextWriter GetOutput( )
    {
        return _output;
    }

    public void SetOutput( TextWriter value )
    {
        _output = value;
    }

    #endregion

    #region Printing

    public override string ToString()
    {
        var b = new StringBuilder( nameof( ConsoleContext ) );

        b.Append( "{" );
        // The helper always returns true, so a single space always comes before the closing brace.
        if ( ToString( b ) )
            b.Append( ' ' );
        b.Append( "}" );

        return b.ToString( );
    }

    bool ToString( StringBuilder b )
    {
        RuntimeHelpers.EnsureSufficientExecutionStack( );

        b.Append( "IsElevated = " );
        b.Append( IsInteractive( ).ToString( ) );
        b.Append( ", StandardIn = " );
        b.Append( GetInput( ) );
        b.Append( ", StandardOut = " );
        b.Append( GetOutput( ) );

        return true;
    }

    #endregion

    #region Equality

    Type RuntimeType
    {
        get { return typeof( ConsoleContext ); }
    }

    public static bool operator ==(
        ConsoleContext left, ConsoleContext right )
    {
        // The same reference, including both null, is equal; a null left with a non-null right is
        // unequal; otherwise the instance Equals decides, and it also handles a null right.
        return ReferenceEquals( left, right ) ? true
            : ( left is null ) ? false
            : left.Equals( right );
    }

    public static bool operator !=(
        ConsoleContext left, ConsoleContext right )
    {
        return !( left == right );
    }

    public override int GetHashCode( )
    {
        // Folds the type and the three fields into one hash by repeated multiply-and-add over the
        // same values Equals compares, so equal contexts hash alike; the arithmetic wraps in the
        // default unchecked context.
        return ( ( EqualityComparer<Type>.Default.GetHashCode( RuntimeType ) * -1521134295
            + EqualityComparer<bool>.Default.GetHashCode( _isInteractive ) ) * -1521134295
            + EqualityComparer<TextReader>.Default.GetHashCode( _input ) ) * -1521134295
            + EqualityComparer<TextWriter>.Default.GetHashCode( _output );
    }

    public override bool Equals( object obj )
    {
        // An argument that is not a ConsoleContext becomes null through as, so the typed overload
        // returns false for it.
        return Equals( obj as ConsoleContext );
    }

    public bool Equals( ConsoleContext other )
    {
        return ReferenceEquals( this, other ) || !( other is null )
            && RuntimeType == other.RuntimeType
            && EqualityComparer<bool>.Default.Equals( _isInteractive, other._isInteractive )
            && EqualityComparer<TextReader>.Default.Equals( _input, other._input )
            && EqualityComparer<TextWriter>.Default.Equals( _output, other._output );
    }

    #endregion

    #region Copying

    /// <summary>
    /// Copies references, so a clone shares the same reader and writer objects with its source.
    /// </summary>
    ConsoleContext( ConsoleContext other )
    {
        _isInteractive = other._isInteractive;
        _input = other._input;
        _output = other._output;
    }

    public ConsoleContext Clone( )
    {
        return new ConsoleContext( this );
    }

    #endregion
}
