-- One series per display name, grouped and over the same years, as ChartService reads them.
SELECT displayname, year, marketrentpctchange AS marketRentPctChange, inventorypctchange AS inventoryPctChange,
       vacpercent AS vacPercent
FROM market_trend
WHERE areaid = @subMarketId
ORDER BY sortorder, year
