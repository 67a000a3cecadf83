// Stand-in for the IDE's virtual file system interfaces (namespace VFS): the members that the
// program and the model stand-in call.
using System;
using System.Collections;

namespace VFS
{
    public enum EntityKind { EK_FILE, EK_PROJECT }

    public interface EntityListener { }

    public interface PlatformReference { }

    public interface PlatformEntity
    {
        string Name { get; }
        string FullName { get; }
    }

    public interface PlatformFile : PlatformEntity
    {
        string Text { get; }
        bool IsSource { get; }
    }

    public interface PlatformProject : PlatformEntity
    {
        IEnumerable Files { get; }
        string Language { get; }
        string GetIDEOption(string name);
        object GetService(Type serviceType);
    }
}
