/*
 * Exposes named changes through TryGetChange polling or subscribed ChangeEventArgs handlers, plus
 * Notify and SetActive.
 */
using System;

interface IChangeNotifier
{
    string GetName();
    bool TryGetChange(out string name, out string value);
    void SetActive(bool active);
    void Notify(string name);
    void Subscribe(EventHandler<ChangeEventArgs> handler);
    void Unsubscribe(EventHandler<ChangeEventArgs> handler);
}
