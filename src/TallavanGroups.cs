/*
 * Holds a numeric id and a name, set together by the constructor and writable afterwards.
 */
namespace Resto.Front.Api.DalneNix
{
    class TallavanGroups
    {
        public long Id { get; set; }
        public string Name { get; set; }

        public TallavanGroups(long id, string name)
        {
            Id = id;
            Name = name;
        }

    }
}
