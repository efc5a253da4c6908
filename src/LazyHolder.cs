/*
 * Passes odj and the result of the owner's yhx() to EvaluateOnce.Create, which holds the
 * ArtifactWrapper instead of building it in the constructor.
 */
using System;
using Talrono.FX.Threading;

internal sealed partial class LazyHolder : HandleFactoryBase
{
  private EvaluateOnce<ArtifactWrapper> artifact;

  public LazyHolder(AssemblyInfo owner)
    : base(owner)
  {
    this.artifact = EvaluateOnce.Create<ArtifactWrapper>(new Func<ArtifactWrapper>(odj), owner.yhx());
  }
}
