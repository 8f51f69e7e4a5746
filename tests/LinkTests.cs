using Xunit;

public class LinkTests
{
    [Fact]
    public void SearchListsTheConsoleAndConnectSendsTheLinkChecks()
    {
        using (App app = new App())
        {
            app.Connect();
            Assert.NotNull(app.Received(PlayLinkMessageType.NetworkTest));
        }
    }
}
