/*
 * Delegate for callbacks that report a category id and its new checked state.
 */
using System;

namespace QuasaLio.BusinessLayer.ViewModels
{
    public delegate void CategoryCheckBoxChange(Guid categoryId, bool isCheced);
}
