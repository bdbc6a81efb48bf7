// Stand-in for the host platform's bus node interface; NovelBusNodeCS.NovelBusNode implements it.
namespace NovelBusInterface
{
    public interface INovelBusNode
    {
    }
}
