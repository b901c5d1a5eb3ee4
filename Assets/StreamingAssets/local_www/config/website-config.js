var websiteConfig = {
	'agentKey': 'poker',
	'agentNumber': 1,
	'isEmailLogin': 'false',
	'supportEmail': 'support@poker.localhost',
	'wpnSiteKey': 'ACR',
	'siteUrl': {
		'desktopWebsite': {
			'aof-rules': 'http://127.0.0.1:5180/site/aof-rules',
			'bombPotHoursInfo': 'http://127.0.0.1:5180/site/bomb-pot-hours',
			'forum': 'http://127.0.0.1:5180/site/forum',
			'jackpotInform': 'http://127.0.0.1:5180/site/jackpot',
			'streamingFinalTable': 'http://127.0.0.1:5180/site/final-table',
			'wpnPage': 'http://127.0.0.1:5180/site/wpn'
		},
		'game': {
			'playItSafeInfo': 'http://127.0.0.1:5180/site/play-it-safe'
		}
	}
}
