/*
 * Saves a list of CodeType records in order. Each record is updated with its children when Get
 * finds a stored row with the same ID, and inserted with them otherwise. Its CodeTypeSystems then
 * go to the shared CodeTypeSystemService, unless that list is null or empty.
 */
using EvleLio.Entity.FS;
using EvleLio.Utils;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvleLio.DatabaseService.FS
{
    public class CodeTypeService : Repository<CodeType>
    {
        public async Task Save(List<CodeType> codeType)
        {
            foreach (CodeType cType in codeType)
            {
                if ((await Get(x => x.ID == cType.ID)) != null)
                {
                    await UpdateWithChildren(cType);
                }
                else
                {
                    await InsertWithChildren(cType);
                }

                if (cType.CodeTypeSystems?.Count > 0)
                {
                    await DataManager.Instance.CodeTypeSystemService.Save(cType.CodeTypeSystems);
                }
            }
        }
    }
}
