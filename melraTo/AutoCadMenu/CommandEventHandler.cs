namespace AutoCadMenu
{
    internal delegate void CommandEventHandler(object sender, MenuFolderEventArgs e);
}
