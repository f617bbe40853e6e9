/*
 * Defines void delegates that take zero to seven arguments, all named GenericEventHandler and told
 * apart by their number of type parameters. Every type parameter is contravariant, so a handler
 * that accepts a base type can be used where a derived argument type is passed.
 */
namespace RalnoVan.Model.Utils
{
  public delegate void GenericEventHandler();
  public delegate void GenericEventHandler<in T>(T t);
  public delegate void GenericEventHandler<in T, in TU>(T t, TU u);
  public delegate void GenericEventHandler<in T, in TU, in TV>(T t, TU u, TV v);
  public delegate void GenericEventHandler<in T, in TU, in TV, in TW>(T t, TU u, TV v, TW w);
  public delegate void GenericEventHandler<in T, in TU, in TV, in TW, in TX>(T t, TU u, TV v, TW w, TX x);
  public delegate void GenericEventHandler<in T, in TU, in TV, in TW, in TX, in TY>(T t, TU u, TV v, TW w, TX x, TY y);
  public delegate void GenericEventHandler<in T, in TU, in TV, in TW, in TX, in TY, in TZ>(T t, TU u, TV v, TW w, TX x, TY y, TZ z);
}
