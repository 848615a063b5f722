SELECT year, msaname, subname, regionname, proprent, subrent, msarent, regionrent, propvac, subvac, msavac, regionvac
FROM rent_vacancy_trend
WHERE chartid = @rentAndVacancyChartId
ORDER BY year
