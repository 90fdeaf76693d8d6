/*
 * A watcher built on local connection settings must report a failed validation through its event
 * and remain read-only afterwards.
 */
using Holders;
using Xunit;

public class AppTests
{
    [Fact]
    public void TheEditorsCheckStaysInForceAndKeepsItReadOnly()
    {
        var watcher = new ConfigWatcher(new ConnectionSettings("127.0.0.1", "127.0.0.1", "user", "."));
        bool? valid = null;
        watcher.ValidationCompleted += (sender, e) => valid = e.IsValid;
        watcher.TryValidate();
        Assert.False(valid);
        Assert.True(watcher.IsReadOnly);
    }
}
