SELECT year, volume, numtransactions, caprate, isforecast
FROM sale_price_trend
WHERE msaid = @msaId
ORDER BY year
